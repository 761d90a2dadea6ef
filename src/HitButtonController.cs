/*
 * A timed clickable button: a click bounces the character through FlyingHit and destroys the
 * button, and otherwise it destroys itself once the timer GameManager assigns drops below zero.
 */
using UnityEngine;

public class HitButtonController : MonoBehaviour
{
    internal float despawnDelay;
    internal float timer; 

    private UnityEngine.UI.Button button;

    private void Awake() {
        button = GetComponent<UnityEngine.UI.Button>();
        button.onClick.AddListener(delegate { GameManager.instance.dev.FlyingHit(); });
        button.onClick.AddListener(delegate { DestroyButton(); });
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        if(timer < 0) {
            DestroyButton();
        }
    }

    public void DestroyButton() {
        Destroy(gameObject);
    }
}
