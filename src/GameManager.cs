/*
 * Holds the run's shared state as a single instance that DevSmash, the hit buttons and UIManager
 * reach through the static field. Before launch it swings the angle pointer and then the power
 * indicator, and spawns a button on the start panel. After launch it scrolls the background and
 * adds distance from scrollingSpeed, and spawns timed hit buttons at random spots. Once speed
 * stays at zero for two seconds it shows the end panel, keeps the best distance in PlayerPrefs and
 * spawns a button there. The coroutines run the launch effects that DevSmash starts.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys only its own GameManager component.
    /// </summary>
    public static GameManager instance;

    public DevSmash dev;
    public SpriteRenderer fakeDev;
    public ParticleSystem brokenGlass;
    public GameObject hitman;
    public string[] devPhrases;
    public GameObject hitButtonContainer;
    public HitButtonController hitButtonPrefab;

    public GameObject angleSelector;
    public GameObject powerSelector;
    public RectTransform anglePointer;
    public RectTransform powerIndicator;

    public TMP_Text distanceText;
    public MeshRenderer scrollableBackground;

    public GameObject endgamePanel;
    public TMP_Text totalDistance;
    public TMP_Text recordDistance;

    public SpriteRenderer windowSprite;
    public CinemachineVirtualCamera officeCam;

    public AudioClip music;
    public AudioClip smash;
    public AudioClip shatteredGlass;
    public AudioClip skids;
    public AudioClip teleport;
    internal AudioSource source;

    /// <summary>
    /// DevSmash sets launched, angleSelected and powerSelected as the SMASH presses progress; here
    /// they choose which phase Update and LaunchPreparations run.
    /// </summary>
    internal bool launched = false;
    /// <summary>
    /// Shared 0..1 oscillator position for both the angle pointer and the power indicator; DevSmash
    /// resets it to 0 between the two.
    /// </summary>
    internal float indicatorPosition = 0f;
    internal bool indicatorForward = true;
    internal bool angleSelected = false;
    internal bool powerSelected = false;

    /// <summary>
    /// Set from the launch angle and changed by hits, collisions and the slow-down trigger;
    /// background scroll, distance and button spawning all depend on it.
    /// </summary>
    internal float scrollingSpeed = 0f;
    private float distance = 0;

    private float buttonSpawnTimer = 0f;
    private float buttonSpawnDelay = 0f;
    private float gameEndTimer = 0f;

    internal Animator hitmanAnimator;
    internal bool ready = false;

    private void Awake()
    {
        if(instance == null) {
            instance = this;
        } else {
            Destroy(this);
        }
    }
    void Start()
    {
        hitmanAnimator = GameObject.FindGameObjectWithTag("hitman").GetComponent<Animator>();
        source = GetComponent<AudioSource>();

        // Integer Random.Range with equal bounds returns that value, so the first delay is 3
        // seconds.
        buttonSpawnDelay = Random.Range(3, 3);

        distanceText.text = "0";

        source.Play();
        source.Stop();
    }

    // Update is called once per frame
    void Update()
    {
        // Start Game
        if(!launched) {
            // Spawn Buttons
            buttonSpawnTimer += Time.deltaTime;

            if (buttonSpawnTimer > buttonSpawnDelay) {
                // Start-panel buttons live 3 seconds and reappear every 5 seconds; their listeners
                // are removed, so clicking neither calls FlyingHit nor destroys the button.
                HitButtonController hb = Instantiate(hitButtonPrefab, UIManager.instance.startGamePanel.transform);
                hb.timer = 3f;
                hb.GetComponentInChildren<TMP_Text>().text = devPhrases[Random.Range(0, devPhrases.Length)];
                buttonSpawnTimer = 0;
                buttonSpawnDelay = 5;

                RectTransform rt = hb.GetComponent<RectTransform>();
                // Both anchors sit at the same normalized point with zero offset, which pins the
                // button at 40 percent across and 80 percent up its parent.
                Vector2 pos = new Vector2(0.4f, 0.8f);
                rt.anchorMin = pos;
                rt.anchorMax = pos;
                rt.anchoredPosition = Vector2.zero;
                hb.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();

            }

            LaunchPreparations();

        } else {
            // The offset grows by speed times frame time; once x passes 100 the rounded whole part
            // is subtracted, e.g. 100.3 becomes 0.3, which keeps the value small.
            scrollableBackground.materials[0].mainTextureOffset += new Vector2(scrollingSpeed * Time.deltaTime, 0);
            var mainTextureOffset = scrollableBackground.materials[0].mainTextureOffset;

            if (mainTextureOffset.x > 100) {
                scrollableBackground.materials[0].mainTextureOffset -= new Vector2(Mathf.RoundToInt(mainTextureOffset.x), 0);
            }               

            // Distance grows at ten units per speed-second; e.g. speed 6 for 2 s adds 120.
            distance += scrollingSpeed * Time.deltaTime * 10;
            distanceText.text = Mathf.FloorToInt(distance).ToString();

            // Spawn Buttons
            buttonSpawnTimer += Time.deltaTime;

            // No buttons spawn while speed is 0. These buttons keep the click listeners from
            // HitButtonController.
            if(buttonSpawnTimer > buttonSpawnDelay && scrollingSpeed > 0) {
                HitButtonController hb = Instantiate(hitButtonPrefab, hitButtonContainer.transform);
                // Lifetime shrinks from 2 s toward 0.3 s as distance nears 5000, e.g. distance
                // 2500 gives 1.15 s; from 5000 on it is 0.5 s.
                if(distance < 5000) {
                    hb.timer = Mathf.Lerp(2f, .3f, distance / 5000f);
                } else {
                    hb.timer = 0.5f;
                }
                
                hb.GetComponentInChildren<TMP_Text>().text = devPhrases[Random.Range(0, devPhrases.Length)];
                buttonSpawnTimer = 0;
                // Integer Random.Range excludes the upper bound, so the next delay is 2 seconds.
                buttonSpawnDelay = Random.Range(2, 3);

                RectTransform rt = hb.GetComponent<RectTransform>();
                // Random anchor within the middle 80 percent of the container on each axis.
                Vector2 pos = new Vector2(Random.Range(0.1f, 0.9f), Random.Range(0.1f, 0.9f));
                rt.anchorMin = pos;
                rt.anchorMax = pos;
                rt.anchoredPosition = Vector2.zero;
            }

            // gameEndTimer is not reset here, so after 2 s at zero speed the block below runs
            // every frame while speed stays 0.
            if(scrollingSpeed == 0) {
                gameEndTimer += Time.deltaTime;
                if(gameEndTimer > 2f) {
                    dev.animator.SetBool("isFlying", false);
                    endgamePanel.SetActive(true);
                    totalDistance.text = Mathf.FloorToInt(distance).ToString();

                    // A stored 0 counts as no record, so the first finished run is saved; later
                    // runs overwrite it only with a larger floored distance.
                    if(PlayerPrefs.GetInt("RecordDistance", 0) == 0) {
                        PlayerPrefs.SetInt("RecordDistance", Mathf.FloorToInt(distance));
                    } else {
                        if(Mathf.FloorToInt(distance) > PlayerPrefs.GetInt("RecordDistance")) {
                            PlayerPrefs.SetInt("RecordDistance", Mathf.FloorToInt(distance));
                        }
                    }

                    recordDistance.text = PlayerPrefs.GetInt("RecordDistance", 0).ToString();

                    // Spawn Buttons
                    buttonSpawnTimer += Time.deltaTime;

                    // Uses the same pattern as the start panel: a fixed anchor, a 3 s life, a 5 s
                    // delay and listeners removed.
                    if (buttonSpawnTimer > buttonSpawnDelay) {
                        HitButtonController hb = Instantiate(hitButtonPrefab, UIManager.instance.endGamePanel.transform);
                        hb.timer = 3f;
                        hb.GetComponentInChildren<TMP_Text>().text = devPhrases[Random.Range(0, devPhrases.Length)];
                        buttonSpawnTimer = 0;
                        buttonSpawnDelay = 5;

                        RectTransform rt = hb.GetComponent<RectTransform>();
                        Vector2 pos = new Vector2(0.5f, 0.3f);
                        rt.anchorMin = pos;
                        rt.anchorMax = pos;
                        rt.anchoredPosition = Vector2.zero;
                        hb.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();

                    }
                }
            }
        }


        
    }

    /// <summary>
    /// Places the active indicator at indicatorPosition, then steps the position by 4 per second
    /// and flips direction past 0 or 1, so one sweep takes about 0.25 s. The pointer spans 0..90
    /// degrees and the power indicator spans y -100..100. Slerp and Lerp clamp t, so stepping past
    /// an end only shows as the end value.
    /// </summary>
    private void LaunchPreparations() {
        if(!angleSelected) {
            if (indicatorForward) {
                anglePointer.rotation = Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(0, 0, 90), indicatorPosition);
                indicatorPosition += Time.deltaTime * 4;
                if (indicatorPosition > 1) {
                    indicatorForward = false;
                }
            } else {
                anglePointer.rotation = Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(0, 0, 90), indicatorPosition);
                indicatorPosition -= Time.deltaTime * 4;
                if (indicatorPosition < 0) {
                    indicatorForward = true;
                }
            }
        } else if(!powerSelected) {
            if (indicatorForward) {
                powerIndicator.anchoredPosition = Vector2.Lerp(new Vector2(0f, -100), new Vector2(0f, 100), indicatorPosition);
                indicatorPosition += Time.deltaTime * 4;
                if (indicatorPosition > 1) {
                    indicatorForward = false;
                }
            } else {
                powerIndicator.anchoredPosition = Vector2.Lerp(new Vector2(0f, -100), new Vector2(0f, 100), indicatorPosition);
                indicatorPosition -= Time.deltaTime * 4;
                if (indicatorPosition < 0) {
                    indicatorForward = true;
                }
            }
        }
    }

    /// <summary>
    /// Started by DevSmash on the angle press; holds off the power press for one second.
    /// </summary>
    public IEnumerator SetReady() {
        yield return new WaitForSeconds(1f);
        ready = true;
    }

    /// <summary>
    /// Eases the office camera's orthographic size from 5 to 4.5 over about one second, stepping
    /// once per frame.
    /// </summary>
    public IEnumerator ZoomOfficeCam() {
        float camTimer = 0f;
        while(camTimer < 1f) {
            officeCam.m_Lens.OrthographicSize = Mathf.Lerp(5f, 4.5f, camTimer);
            camTimer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Hides the fake character and the window at once for the glass burst. After one second it
    /// lowers the office camera's priority to 5, so a live virtual camera with higher priority
    /// takes over, and hides the window's parent.
    /// </summary>
    public IEnumerator BreakWindow() {
        UIManager.instance.GetComponent<Animator>().SetTrigger("flash");
        fakeDev.transform.parent.gameObject.SetActive(false);
        windowSprite.gameObject.SetActive(false);
        brokenGlass.Play();
        yield return new WaitForSeconds(1f);
        officeCam.Priority = 5;
        windowSprite.transform.parent.gameObject.SetActive(false);
    }

    public void Retry() {
        // Reloads build index 0, which starts every field above over from its initial value.
        SceneManager.LoadScene(0);
    }
}
