/*
 * Plays the game through xUnit scenarios. Each test's constructor points PlayerPrefs at a
 * temporary file, deletes it so no record is saved, and loads scene 0 anew. Tests step the stubbed
 * player loop in 0.02 s frames with Program's Run, Smash and Click. They then check panels,
 * animator triggers, physics and texts against values derived from that step. RunUntil and
 * FirstButton wait on a condition frame by frame, and Launch takes a run from Play through an aim
 * between 40 and 50 degrees and a power smash.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Program;

public class GameTests
{
    static GameManager game => GameManager.instance;
    static UIManager ui => UIManager.instance;
    static Rigidbody2D body => game.dev.GetComponent<Rigidbody2D>();

    public GameTests()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "devsmash-tests.prefs");
        File.Delete(PlayerPrefs.path);
        Start();
    }

    static void RunUntil(Func<bool> done)
    {
        // Gives up after 5000 frames, 100 s of game time, and the assert then fails the test.
        for (var i = 0; i < 5000 && !done(); i++) Run(0.02f);
        Assert.True(done());
    }

    static float Angle() => game.anglePointer.rotation.eulerAngles.z;

    static HitButtonController[] Buttons(GameObject parent) =>
        parent.transform.children.Select(c => c.GetComponent<HitButtonController>()).OfType<HitButtonController>().ToArray();

    static HitButtonController FirstButton(GameObject parent)
    {
        RunUntil(() => Buttons(parent).Any());
        return Buttons(parent)[0];
    }

    static void Launch()
    {
        Click("Play");
        Run(1.02f);
        RunUntil(() => Angle() > 40 && Angle() < 50);
        Smash();
        Run(1.02f);
        // Power is fixed once the indicator passes 60, in the upper part of its -100 to 100 range.
        RunUntil(() => game.powerIndicator.anchoredPosition.y > 60);
        Smash();
    }

    [Fact]
    public void TitleScreenPopsPhraseButtonsThatDoNothing()
    {
        Run(2.96f);
        Assert.Empty(Buttons(ui.startGamePanel));
        var button = FirstButton(ui.startGamePanel);
        Assert.Equal(new Vector2(0.4f, 0.8f), button.GetComponent<RectTransform>().anchorMin);
        Assert.Contains(button.GetComponentInChildren<TMP_Text>().text, game.devPhrases);
        Click("HitButton(Clone)");
        Run(2.9f);
        // A click on the title screen leaves the button in place; it is gone within 0.2 s more, ==
        // null reading true once Destroy has flagged it.
        Assert.False(button == null);
        Run(0.2f);
        Assert.True(button == null);
    }

    [Fact]
    public void PlayClosesTheStartPanelAndOpensTheGamePanelASecondLater()
    {
        Click("Play");
        Assert.False(ui.startGamePanel.activeSelf);
        Assert.Contains("start", ui.office.GetComponent<Animator>().triggers);
        Run(0.98f);
        Assert.False(ui.gamePanel.activeSelf);
        Run(0.02f);
        Assert.True(ui.gamePanel.activeSelf);
    }

    [Fact]
    public void AimSwingsAndSmashFixesItButNotBeforeTheGamePanelOrReady()
    {
        Click("Play");
        Smash();
        Assert.False(game.angleSelected);
        Run(1f);
        var angles = Enumerable.Range(0, 30).Select(_ => { Run(0.02f); return Angle(); }).ToList();
        Assert.Equal((0f, 90f), (angles.Min(), angles.Max()));
        Smash();
        var angle = Angle();
        Run(0.5f);
        Smash();
        // A smash 0.5 s after the angle is fixed is ignored; 0.52 s later the game is ready with
        // the angle unchanged.
        Assert.False(game.ready || game.powerSelected);
        Run(0.52f);
        Assert.True(game.ready && angle == Angle());
        Assert.Contains("Click", game.hitmanAnimator.triggers);
        Assert.InRange(game.officeCam.m_Lens.OrthographicSize, 4.5f, 4.52f);
    }

    [Fact]
    public void PowerSmashBreaksTheWindowAndLaunchesTheDev()
    {
        Launch();
        // Power maps the indicator's y from -100..100 onto 0..750; y 60 gives 0.8 and so 600.
        var power = Mathf.Lerp(0, 750, Mathf.InverseLerp(-100, 100, game.powerIndicator.anchoredPosition.y));
        Assert.Contains("flash", ui.GetComponent<Animator>().triggers);
        Assert.False(game.windowSprite.gameObject.activeSelf || game.powerSelector.activeSelf);
        Assert.True(game.brokenGlass.isPlaying && game.source.isPlaying && game.dev.animator.GetBool("isFlying"));
        // One 0.02 s step of the force sin(angle)·power, less one step of gravity at scale 0.5:
        // 45° and 600 give 8.485 − 0.098 ≈ 8.39.
        Assert.Equal(Mathf.Sin(Angle() * Mathf.Deg2Rad) * power * 0.02f - 9.81f * 0.5f * 0.02f, body.velocity.y, 0.001);
        // Scrolling speed is cos(angle)·power/100, so 45° and 600 give about 4.24.
        Assert.Equal(Mathf.Cos(Angle() * Mathf.Deg2Rad) * power / 100, game.scrollingSpeed, 0.001);
        Run(1f);
        Assert.Equal(5, game.officeCam.Priority);
    }

    [Fact]
    public void FlightScrollsCountsAndTurnsWithSpeed()
    {
        Launch();
        var speed = game.scrollingSpeed;
        Run(1f);
        Assert.Equal(speed, game.scrollableBackground.materials[0].mainTextureOffset.x, 0.01);
        Assert.Equal(speed * 10, int.Parse(game.distanceText.text), 1.0);
        Assert.Equal(Mathf.Atan2(body.velocity.y, speed) * Mathf.Rad2Deg, game.dev.transform.rotation.eulerAngles.z, 1.0);
        Assert.Equal(Math.Min(speed / 5, 1), game.dev.soundBarrierSprite.color.a, 0.001);
        Assert.Equal(game.dev.soundBarrierSprite.color.a, game.dev.GetComponentInChildren<SpriteRenderer>().properties["Vector1_CCD8714A"]);
    }

    [Fact]
    public void HitButtonGoesWhenItsTimerEndsAndAClickKnocksTheDevUp()
    {
        Launch();
        var button = FirstButton(game.hitButtonContainer);
        // The timer shortens with distance, from 2 s at 0 to 0.3 s at 5000; distance 1000 gives 2
        // − 1.7·0.2 = 1.66 s.
        Assert.Equal(Mathf.Lerp(2, 0.3f, int.Parse(game.distanceText.text) / 5000f), button.timer, 0.01);
        Run(button.timer - 0.04f);
        Assert.False(button == null);
        Run(0.06f);
        Assert.True(button == null);
        button = FirstButton(game.hitButtonContainer);
        var speed = game.scrollingSpeed;
        Click("HitButton(Clone)");
        Assert.Equal((true, 5f, speed + 0.1f), (button == null, body.velocity.y, game.scrollingSpeed));
        var hitmanSprite = game.hitman.GetComponentInChildren<SpriteRenderer>();
        Assert.True(hitmanSprite.enabled);
        Run(0.52f);
        Assert.False(hitmanSprite.enabled);
    }

    [Fact]
    public void LandingSlowsTheDevAndTheSlowDownTriggerBrakesWithSkids()
    {
        Launch();
        float before;
        do {
            before = game.scrollingSpeed;
            Run(0.02f);
        } while (body.velocity.y != 0);
        // The landing frame cuts speed to 70% and then brakes 0.04 in the same frame, 2 per
        // second; 25 more frames take 1.0 more.
        Assert.Equal(before * 0.7f - 0.04f, game.scrollingSpeed, 0.001);
        var skids = game.dev.GetComponent<AudioSource>();
        Run(0.5f);
        Assert.Equal(before * 0.7f - 1.04f, game.scrollingSpeed, 0.01);
        Assert.True(skids.isPlaying);
        FirstButton(game.hitButtonContainer);
        Click("HitButton(Clone)");
        Run(0.2f);
        Assert.False(skids.isPlaying);
    }

    [Fact]
    public void EndPanelOpensTwoSecondsAfterTheDevStopsAndSavesTheFirstRecord()
    {
        Launch();
        RunUntil(() => game.scrollingSpeed == 0);
        // The end panel must open between 1.98 and 2.02 s after speed reaches 0.
        Run(1.98f);
        Assert.False(game.endgamePanel.activeSelf);
        Run(0.04f);
        Assert.True(game.endgamePanel.activeSelf && !game.dev.animator.GetBool("isFlying"));
        // With no saved record, the first total also becomes the record.
        Assert.Equal((game.distanceText.text, game.distanceText.text), (game.totalDistance.text, game.recordDistance.text));
        var button = FirstButton(ui.endGamePanel);
        button.GetComponent<Button>().onClick.Invoke();
        Assert.False(button == null);
    }

    [Fact]
    public void RetryLoadsAFreshGameAndTheRecordIsKeptOrBeatenByALongerDistance()
    {
        // A saved record beyond any run stays shown; after Retry a saved 1 is beaten and replaced
        // by the run's total.
        PlayerPrefs.SetInt("RecordDistance", 100000);
        Launch();
        RunUntil(() => game.endgamePanel.activeSelf);
        Assert.Equal("100000", game.recordDistance.text);
        Click("Retry");
        // Retry reloads scene 0, so the static instances must point to live new objects with the
        // end panel closed.
        Assert.False(game == null || ui == null || ui.endGamePanel.activeSelf);
        PlayerPrefs.SetInt("RecordDistance", 1);
        Launch();
        RunUntil(() => game.endgamePanel.activeSelf);
        Assert.Equal(game.totalDistance.text, game.recordDistance.text);
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        Click("Quit");
        Assert.True(Application.quitting);
    }
}
