// Stand-in for the Unity engine (UnityEngine): objects, components, messages, coroutines, the player loop.
#pragma warning disable CS0660, CS0661
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }

    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T Instantiate<T>(T original, Transform parent) where T : Component
    {
        var clone = original.gameObject.Clone(parent);
        clone.name += "(Clone)";
        SendAll(clone.Tree(), "Awake");
        return (T)clone.components[original.gameObject.components.IndexOf(original)];
    }

    /// <summary>
    /// Takes effect at once, where Unity defers destruction until after the current Update loop.
    /// </summary>
    public static void Destroy(Object target)
    {
        target.destroyed = true;
        if (target is Component component) component.gameObject.components.Remove(component);
        if (target is not GameObject gameObject) return;
        foreach (var g in gameObject.Tree().ToList()) {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            GameObject.all.Remove(g);
        }
        gameObject.transform.parent = null;
    }

    /// <summary>
    /// Reaches every MonoBehaviour given, active or not; Unity sends Awake only to active objects.
    /// </summary>
    internal static void SendAll(IEnumerable<GameObject> gameObjects, string message, params object[] args) =>
        gameObjects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList().ForEach(b => Send(b, message, args));

    internal static void Send(Component target, string message, params object[] args) =>
        target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
}

public class GameObject : Object
{
    internal static List<GameObject> all = new(); // the scene
    internal List<Component> components = new();
    public string tag;
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; private set; }
    public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        all.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;
    public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

    Component Attach(Component component)
    {
        component.gameObject = this;
        if (component is Transform t) {
            components.Remove(transform);
            transform = t;
        }
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() => Tree().SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
    internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);
    /// <summary>
    /// Also finds inactive objects, where Unity returns only active ones.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => g.tag == tag);

    internal GameObject Clone(Transform parent)
    {
        var clone = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        clone.components.Clear();
        components.ForEach(c => clone.Attach(c.Copy()));
        clone.transform.children = new();
        clone.transform.parent = parent;
        transform.children.ForEach(c => c.gameObject.Clone(clone.transform));
        return clone;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name => gameObject.name;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    internal virtual Component Copy() => (Component)MemberwiseClone();
}

public class Transform : Component
{
    internal List<Transform> children = new();
    Transform parentTransform;
    public Vector3 position;
    public Quaternion rotation;

    public Transform parent {
        get => parentTransform;
        set {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }
}

public class RectTransform : Transform
{
    public Vector2 anchoredPosition, anchorMin, anchorMax;
}

public class MonoBehaviour : Component
{
    static List<(MonoBehaviour owner, IEnumerator routine, double wake, int frame)> routines = new();
    internal bool started;

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
            routines.Add((this, routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0), Time.frameCount));
    }

    /// <summary>
    /// A routine outlives its object's deactivation, which stops coroutines in Unity, and a
    /// WaitForEndOfFrame yield resumes the next frame rather than at the end of this one.
    /// </summary>
    internal static void RunCoroutines()
    {
        foreach (var r in routines.ToList()) {
            if (!r.owner.destroyed && (r.frame == Time.frameCount || Time.time < r.wake - 1e-4)) continue;
            routines.Remove(r);
            if (!r.owner.destroyed) r.owner.StartCoroutine(r.routine);
        }
    }
}

public class WaitForSeconds
{
    internal float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class WaitForEndOfFrame { }

public static class PlayerLoop
{
    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        Time.frameCount++;
        var behaviours = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        foreach (var b in behaviours.Where(b => !b.started)) {
            b.started = true;
            Object.Send(b, "Start");
        }
        foreach (var b in behaviours.Where(b => !b.destroyed && b.gameObject.activeInHierarchy)) Object.Send(b, "Update");
        // Physics steps here after Update, once per frame; Unity steps it at fixed intervals
        // before Update.
        Rigidbody2D.Simulate(deltaTime);
        MonoBehaviour.RunCoroutines();
        Input.pressed.Clear();
    }
}

public static class Time
{
    public static float deltaTime;
    internal static double time;
    internal static int frameCount;
}

public static class Input
{
    internal static HashSet<string> pressed = new();
    public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);
}

public static class Application
{
    internal static bool quitting;
    public static void Quit() => quitting = true;
}
