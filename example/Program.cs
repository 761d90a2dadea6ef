// The start, in the Unity player's place: builds scene 0, runs its frames, passes on what the player types.
using System;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the stubbed engine from the console or the tests: Start loads scene 0 through BuildScene,
/// Run steps fixed frames, Smash and Click inject input, and Screen renders one status line from
/// the live scene.
/// </summary>
static class Program
{
    internal static void Start()
    {
        // The builder must be registered before LoadScene, which destroys every object in the
        // scene and then calls it.
        SceneManager.build = BuildScene;
        SceneManager.LoadScene(0);
    }

    internal static void Run(float seconds)
    {
        // Frames are a fixed 0.02 s, counted as seconds / 0.02 rounded to even: wait 1 runs 50
        // frames, wait 0.01 gives exactly 0.5 and runs none, and a negative time runs none.
        for (var i = 0; i < Math.Round(seconds / 0.02f); i++) PlayerLoop.Frame(0.02f);
    }

    internal static void Smash()
    {
        // The press lasts one frame, since PlayerLoop.Frame clears Input.pressed at its end, so
        // Update sees SMASH through GetButtonDown exactly once.
        Input.pressed.Add("SMASH");
        Run(0.02f);
    }

    static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        string line;
        while (!Application.quitting && (line = Console.ReadLine()) != null) {
            // The appended space makes Split always yield a second word, so a bare wait reads an
            // empty string, fails TryParse and falls to the usage text.
            var words = (line.Trim() + " ").Split(' ');
            switch (words[0]) {
                // Raises the first letter to match the button's name, e.g. retry becomes Retry.
                case "play" or "retry" or "quit": Click(char.ToUpper(words[0][0]) + words[0][1..]); break;
                case "hit": Click("HitButton(Clone)"); break;
                case "smash": Smash(); break;
                case "wait" when float.TryParse(words[1], out var seconds): Run(seconds); break;
                default:
                    Console.WriteLine("commands: play, smash, hit, wait SECONDS, retry, quit");
                    continue;
            }
            Console.WriteLine(Screen());
        }
    }

    internal static void Click(string name)
    {
        // Two objects are named Quit, one per panel; the first active one in GameObject.all is
        // used, so a button on a hidden panel is never clicked.
        var button = GameObject.all.FirstOrDefault(g => g.name == name && g.activeInHierarchy)?.GetComponent<Button>();
        if (button == null) Console.WriteLine($"no {name} button on an open panel");
        else button.onClick.Invoke();
    }

    static string Screen()
    {
        var (game, ui) = (GameManager.instance, UIManager.instance);
        var panels = new[] { ui.startGamePanel, ui.gamePanel, ui.endGamePanel }.Where(p => p.activeSelf).Select(p => p.name);
        var phrases = GameObject.all.Where(g => g.name == "HitButton(Clone)" && g.activeInHierarchy).Select(g => g.GetComponentInChildren<TMP_Text>().text);
        var end = game.endgamePanel.activeSelf ? $" total {game.totalDistance.text} record {game.recordDistance.text}" : "";
        // The angle is the pointer's z rotation, kept in 0 to 360 by Quaternion.Euler, and power
        // is the indicator's y position.
        return $"{Time.time:0.00}s [{string.Join(", ", panels)}] angle {game.anglePointer.rotation.eulerAngles.z:0} power {game.powerIndicator.anchoredPosition.y:0}"
            + $" distance {game.distanceText.text} height {game.dev.transform.position.y:0.0} speed {game.scrollingSpeed:0.00} buttons [{string.Join(" | ", phrases)}]{end}";
    }

    /// <summary>
    /// A new GameObject already carries a Transform; adding a Transform or RectTransform replaces
    /// it, so the object ends with a single transform of type T.
    /// </summary>
    static T Make<T>(string name, GameObject parent = null) where T : Component, new()
    {
        var component = new GameObject(name).AddComponent<T>();
        component.transform.parent = parent?.transform;
        return component;
    }

    static GameObject Make(string name, GameObject parent = null) => Make<Transform>(name, parent).gameObject;

    // Scene 0, wired as the game's scene is.
    internal static void BuildScene()
    {
        var game = Make<GameManager>("GameManager");
        game.devPhrases = new[] { "It works on my machine", "Just one more commit", "Ship it!" };
        // Clips are set by field name through reflection, so each string must name a public
        // GameManager field, or GetField gives null and SetValue throws.
        foreach (var clip in new[] { "music", "smash", "shatteredGlass", "skids", "teleport" })
            typeof(GameManager).GetField(clip).SetValue(game, new AudioClip { name = clip });
        game.gameObject.AddComponent<AudioSource>().clip = game.music;

        var ui = Make<UIManager>("UIManager");
        ui.gameObject.AddComponent<Animator>();
        ui.startGamePanel = Make("StartGamePanel");
        Make<Button>("Play", ui.startGamePanel).onClick.AddListener(ui.Play);
        Make<Button>("Quit", ui.startGamePanel).onClick.AddListener(ui.Quit);
        ui.gamePanel = Make("GamePanel");
        // A hidden panel takes its children, buttons included, out of activeInHierarchy, so Click
        // and the frame loop skip them until it is shown.
        ui.gamePanel.SetActive(false);
        game.angleSelector = Make("AngleSelector", ui.gamePanel);
        game.anglePointer = Make<RectTransform>("AnglePointer", game.angleSelector);
        game.powerSelector = Make("PowerSelector", ui.gamePanel);
        game.powerIndicator = Make<RectTransform>("PowerIndicator", game.powerSelector);
        game.distanceText = Make<TMP_Text>("DistanceText", ui.gamePanel);
        game.hitButtonContainer = Make("HitButtonContainer", ui.gamePanel);
        ui.endGamePanel = game.endgamePanel = Make("EndGamePanel");
        ui.endGamePanel.SetActive(false);
        game.totalDistance = Make<TMP_Text>("TotalDistance", ui.endGamePanel);
        game.recordDistance = Make<TMP_Text>("RecordDistance", ui.endGamePanel);
        Make<Button>("Retry", ui.endGamePanel).onClick.AddListener(game.Retry);
        Make<Button>("Quit", ui.endGamePanel).onClick.AddListener(ui.Quit);

        ui.office = Make("Office");
        ui.office.AddComponent<Animator>();
        game.windowSprite = Make<SpriteRenderer>("Window", Make("WindowFrame", ui.office));
        game.fakeDev = Make<SpriteRenderer>("FakeDev", Make("FakeDevSeat", ui.office));
        game.brokenGlass = Make<ParticleSystem>("BrokenGlass", ui.office);
        game.officeCam = Make<CinemachineVirtualCamera>("OfficeCam");
        game.officeCam.m_Lens.OrthographicSize = 5;
        game.scrollableBackground = Make<MeshRenderer>("ScrollableBackground");
        game.scrollableBackground.materials = new[] { new Material() };

        game.dev = Make<DevSmash>("Dev");
        game.dev.transform.position = new Vector3(0, 2, 0);
        var dev = game.dev.gameObject;
        dev.AddComponent<Rigidbody2D>().gravityScale = 0;
        dev.AddComponent<Animator>();
        dev.AddComponent<AudioSource>().clip = game.skids;
        Make<SpriteRenderer>("DevSprite", dev);
        game.dev.soundBarrierSprite = Make<SpriteRenderer>("SoundBarrier");

        game.hitman = Make("Hitman");
        game.hitman.tag = "hitman";
        game.hitman.AddComponent<Animator>();
        Make<SpriteRenderer>("HitmanSprite", game.hitman).enabled = false;

        var ground = Make<Collider2D>("Ground");
        // As a band of height 10 about y -5, the ground's top is at y 0, where a falling body is
        // stopped.
        ground.transform.position = new Vector3(0, -5, 0);
        ground.height = 10;
        var slowDown = Make<Collider2D>("SlowDownTrigger", ground.gameObject);
        // Its own position stays at the origin, so the trigger spans y -0.5 to 0.5 across the
        // ground's top.
        slowDown.isTrigger = true;
        slowDown.height = 1;

        // The prefab is built like any object, then its whole tree leaves GameObject.all, so
        // frames, physics, Click and Screen never see it while Instantiate can still clone it.
        var hitButton = Make<RectTransform>("HitButton").gameObject;
        hitButton.AddComponent<Button>();
        Make<TMP_Text>("Phrase", hitButton);
        game.hitButtonPrefab = hitButton.AddComponent<HitButtonController>();
        hitButton.Tree().ToList().ForEach(g => GameObject.all.Remove(g)); // a prefab is kept out of the scene
    }
}
