// Stand-in for the Unity engine's 2D physics (UnityEngine). The dev moves only up and down, so a body is a point
// and a collider a band of its height about its y.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Collider2D : Component
{
    public bool isTrigger;
    public float height;
}

public class Collision2D { }

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float gravityScale = 1;
    HashSet<Collider2D> touching = new();

    // Unity's default mode: the force acts for one 0.02 s step on a mass of 1.
    public void AddForce(Vector2 force) => velocity += force * 0.02f;

    internal static void Simulate(float deltaTime)
    {
        var scene = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();
        foreach (var body in scene.OfType<Rigidbody2D>()) {
            var target = new[] { body.gameObject };
            body.velocity.y -= 9.81f * body.gravityScale * deltaTime;
            body.transform.position = (Vector2)body.transform.position + body.velocity * deltaTime;
            foreach (var collider in scene.OfType<Collider2D>()) {
                var inside = System.Math.Abs(body.transform.position.y - collider.transform.position.y) <= collider.height / 2 + 1e-4f;
                if (inside && !collider.isTrigger && body.velocity.y <= 0) {
                    body.transform.position.y = collider.transform.position.y + collider.height / 2;
                    body.velocity.y = 0;
                }
                var changed = inside ? body.touching.Add(collider) : body.touching.Remove(collider);
                if (collider.isTrigger && changed) SendAll(target, inside ? "OnTriggerEnter2D" : "OnTriggerExit2D", collider);
                if (collider.isTrigger && inside) SendAll(target, "OnTriggerStay2D", collider);
                // The Collision2D carries nothing here, unlike Unity, which fills in the contacts
                // and the other collider.
                if (!collider.isTrigger && changed && inside) SendAll(target, "OnCollisionEnter2D", new Collision2D());
            }
        }
    }
}
