/*
 * Drives the launched character: while the game panel is shown, SMASH presses first lock the angle
 * and then, once GameManager reports ready, lock the power and fire the launch. After launch it
 * tilts the body along its flight path. Every frame it maps the shared scrolling speed to the
 * sound-barrier sprite's alpha and to a shader float. Hit buttons call FlyingHit to bounce it
 * upward and add speed, while collisions and slow-down trigger overlaps cut the speed that
 * GameManager scrolls and scores with.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DevSmash : MonoBehaviour
{
    /// <summary>
    /// Set in Start; the launch force and the upward hit pulses go to this body, and its vertical
    /// velocity sets the flight tilt.
    /// </summary>
    internal Rigidbody2D rigidBody;
    /// <summary>
    /// Also read by GameManager to clear isFlying when the run ends.
    /// </summary>
    internal Animator animator;
    public SpriteRenderer soundBarrierSprite;
    private SpriteRenderer _renderer;
    /// <summary>
    /// Reused every frame so the per-renderer shader value is set without touching the shared
    /// material.
    /// </summary>
    private MaterialPropertyBlock materialPropertyBlock;


    // Start is called before the first frame update
    void Start()
    {
        rigidBody = GetComponent<Rigidbody2D>();
        _renderer = GetComponentInChildren<SpriteRenderer>();
        animator = GetComponent<Animator>();
        materialPropertyBlock = new MaterialPropertyBlock();
    }

    // Update is called once per frame
    void Update()
    {
        // All input and visual updates wait until UIManager shows the game panel.
        if(!UIManager.instance.gamePanel.activeSelf) {
            return;
        }

        if(!GameManager.instance.launched) {
            if(Input.GetButtonDown("SMASH")) {
                // First press freezes the angle pointer and restarts the shared oscillator at 0
                // for the power indicator; SetReady sets ready only after one second, so a second
                // press inside that window does nothing.
                if(!GameManager.instance.angleSelected) {
                    GameManager.instance.angleSelected = true;
                    GameManager.instance.indicatorPosition = 0f;
                    GameManager.instance.hitmanAnimator.SetTrigger("Click");
                    GameManager.instance.StartCoroutine(GameManager.instance.SetReady());
                    StartCoroutine(GameManager.instance.ZoomOfficeCam());
                    return;
                }
                if(!GameManager.instance.powerSelected && GameManager.instance.ready) {
                    StartCoroutine(GameManager.instance.BreakWindow());
                    GameManager.instance.source.Play();
                    GameManager.instance.source.PlayOneShot(GameManager.instance.shatteredGlass);
                    animator.SetBool("isFlying", true);
                    GameManager.instance.hitmanAnimator.SetTrigger("Click");
                    rigidBody.gravityScale = 0.5f;
                    GameManager.instance.powerSelected = true;
                    GameManager.instance.angleSelector.SetActive(false);
                    GameManager.instance.powerSelector.SetActive(false);
                    var rotation = GameManager.instance.anglePointer.rotation.eulerAngles.z;
                    // Indicator y spans -100..100 and maps to power 0..750; e.g. y = 50 gives lerp
                    // 0.75 and power 562.5.
                    var lerp = Mathf.InverseLerp(-100f, 100f, GameManager.instance.powerIndicator.anchoredPosition.y);
                    var power = Mathf.Lerp(0f, 750f, lerp);
                    // Only the vertical share becomes force on the body, while the horizontal
                    // share becomes scrolling speed; e.g. 30 degrees at power 750 pushes up by 375
                    // and sets speed to about 6.5.
                    rigidBody.AddForce(new Vector2(0f, Mathf.Sin(Mathf.Deg2Rad * rotation)) * power);
                    GameManager.instance.scrollingSpeed = Mathf.Cos(Mathf.Deg2Rad * rotation) * power / 100f;
                    GameManager.instance.launched = true;
                }
            }
        } else {
            if(GameManager.instance.scrollingSpeed > 1f) {
                // Tilt follows velocity, using scrolling speed as the horizontal part; e.g.
                // vertical velocity 3 with speed 3 gives 45 degrees.
                transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Rad2Deg * Mathf.Atan2(rigidBody.velocity.y, GameManager.instance.scrollingSpeed));
            } else {
                transform.rotation = Quaternion.identity;
            }          

        }

        float effect = 0;
        // Speed 0..5 maps linearly to 0..1; e.g. speed 2 gives effect 0.4 and alpha 0.4, and at 5
        // or more both stay at 1.
        if(GameManager.instance.scrollingSpeed < 5f) {
            effect = Mathf.Lerp(0, 1f, GameManager.instance.scrollingSpeed / 5f);

            soundBarrierSprite.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), GameManager.instance.scrollingSpeed / 5f);
        } else {
            effect = 1f;
            soundBarrierSprite.color = new Color(1f, 1f, 1f, 1f);
        }

        // Reading the block first keeps any other values already set on this renderer.
        _renderer.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetFloat("Vector1_CCD8714A", effect);
        _renderer.SetPropertyBlock(materialPropertyBlock);
        
        
        
    }

    /** Called by Hitbuttons */
    public void FlyingHit() {
        // Shows the hitman sprite at this body for half a second, then replaces the current
        // velocity with a fixed upward push of 250, so each hit gives the same lift however fast
        // the body was falling.
        GameManager.instance.source.PlayOneShot(GameManager.instance.smash);
        GameManager.instance.source.PlayOneShot(GameManager.instance.teleport);
        GameManager.instance.hitman.transform.position = transform.position;
        GameManager.instance.hitman.GetComponent<Animator>().Play("HITMAN_Hit");
        GameManager.instance.hitman.GetComponentInChildren<SpriteRenderer>().enabled = true;
        rigidBody.velocity = Vector3.zero;
        rigidBody.AddForce(new Vector2(0f, 250f));
        GameManager.instance.scrollingSpeed += .1f;

        StartCoroutine(TurnOffHitman());

    }

    /// <summary>
    /// Started by FlyingHit; hides the hitman again after 0.5 seconds.
    /// </summary>
    IEnumerator TurnOffHitman() {
        yield return new WaitForSeconds(.5f);
        GameManager.instance.hitman.GetComponentInChildren<SpriteRenderer>().enabled = false;
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        // Each contact keeps 70 percent of the speed, e.g. 5 becomes 3.5; only the slow-down
        // trigger below clamps it to exactly 0, which GameManager waits for to end the run.
        GameManager.instance.scrollingSpeed *= .7f;
        
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        // Plays this object's own audio while inside any trigger and stops it on exit.
        GetComponent<AudioSource>().Play();
    }

    private void OnTriggerExit2D(Collider2D collision) {
        GetComponent<AudioSource>().Stop();
    }

    private void OnTriggerStay2D(Collider2D collision) {
        // Matched by object name; speed falls by 2 per second, e.g. 1.5 lasts 0.75 s, and is
        // clamped so it lands exactly on 0.
        if(collision.transform.name == "SlowDownTrigger") {
            if(GameManager.instance.scrollingSpeed > 0) {
                GameManager.instance.scrollingSpeed -= Time.deltaTime * 2;

                if (GameManager.instance.scrollingSpeed < 0f) {
                    GameManager.instance.scrollingSpeed = 0f;
                }
            }
            
        }
    }
}
