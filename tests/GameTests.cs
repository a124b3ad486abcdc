/*
 * Each test drives Program.Run with command lines and checks substrings of the returned screen
 * line, or of console output, where sounds and logs are printed. The constructor runs before every
 * test and resets the shared static state the tests depend on: saved prefs, the ad flag and the
 * console writer. Most tests first load a scene with game or shop, which destroys whatever an
 * earlier test left behind.
 */
using System;
using System.IO;
using Ad;
using UnityEngine;
using Xunit;

// Each job played through the start's own commands, on the scenes the start builds.
public class GameTests
{
    /// <summary>
    /// Captures console lines such as sound: swing and sound: fail for the current test.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // With nothing saved, the level reads 1 and the selection reads 0, as one test checks.
        PlayerPrefs.ints.Clear();
        // The ad service is one static instance and one test turns its flag off, so the flag is
        // set back here.
        AdsSystem.GetInstance().IsVideoFlag = true;
        Console.SetOut(output);
    }

    // Runs the commands and gives the last line of what the screen shows.
    private static string Play(params string[] commands)
    {
        // Only the last screen is returned, so an earlier cannot read answer goes unseen.
        string screen = null;
        foreach (string command in commands)
        {
            screen = Program.Run(command);
        }
        return screen;
    }

    [Fact]
    public void LevelStartShowsTheSelectedCharacterAndIgnoresEarlyTaps()
    {
        Player.SetSelection(2);
        // A tap in the first frames after loading leaves the line off, but a tap 0.2 s later
        // attaches it.
        Assert.Contains("sprite start2, line off", Play("game 0 4", "down"));
        Assert.Contains("line on", Play("wait 0.2", "down"));
    }

    [Theory]
    [InlineData(-3, "hookOn hookOff hookOff")]
    [InlineData(5, "hookOff hookOn hookOff")]
    [InlineData(7, "hookOff hookOff hookOn")]
    public void GrabAttachesToTheNearestHook(int x, string hooks)
    {
        // Hooks sit at x 0, 4 and 8, all at y 3. From x -3 the distances are 3, 7 and 11, so hook
        // 0 wins; from 5 they are 5, 1 and 3; from 7 they are 7, 3 and 1.
        string screen = Play("game 0 4 8", "wait 0.3", "at " + x + " 0", "wait 0.02", "down");
        Assert.Contains("line on, trail off, hooks " + hooks, screen);
        Assert.Contains("sound: swing", output.ToString());
        Assert.Equal(20, Player.instance.GetComponent<Rigidbody2D>().velocity.x, 3);
    }

    [Theory]
    [InlineData("game 0")]
    [InlineData("game 0 4")]
    public void ReleaseLetsGoAndTheHookCanBeGrabbedAgain(string level)
    {
        // Releasing shows the ball sprite with the trail on and the hook off, and the next tap
        // attaches again.
        Assert.Contains("sprite ball0, line off, trail on, hooks hookOff", Play(level, "wait 0.3", "down", "up"));
        Assert.Contains("line on, trail off, hooks hookOn", Play("down"));
        Assert.NotNull(Player.instance.hooks[0].GetComponent<HingeJoint2D>().connectedBody);
    }

    [Fact]
    public void SwingCirclesTheHookOnlyWhileMovingUpward()
    {
        // A downward velocity leaves the player unmoved. With an upward one, five frames turn it 9
        // degrees about the hook at (0, 3): x = 3 sin 9 ≈ 0.47 and y = 3 - 3 cos 9 ≈ 0.04.
        Assert.Contains("player at (0.00, 0.00), rotation 0", Play("game 0", "wait 0.3", "down", "velocity 90 -1", "wait 0.1"));
        Assert.Contains("player at (0.47, 0.04), rotation 9, scale 1, sprite right0", Play("velocity 90 10", "wait 0.1"));
        Assert.Contains("sprite left0", Play("at -1 0", "velocity 0 0", "wait 0.02"));
    }

    [Fact]
    public void StopButtonPausesAndAReleaseResumes()
    {
        // While paused, a tap does not attach; releasing the mouse sets timeScale back to 1.
        Assert.Contains("line off, trail on, hooks hookOff, timeScale 0", Play("game 0", "wait 0.3", "press StopButton", "down"));
        Assert.Contains("line off, trail on, hooks hookOff, timeScale 1", Play("up"));
    }

    [Fact]
    public void MainButtonNeverGrabs()
    {
        // Pressing MainButton neither attaches to a hook nor pauses.
        Assert.Contains("line off, trail on, hooks hookOff, timeScale 1", Play("game 0", "wait 0.3", "press MainButton"));
    }

    [Fact]
    public void GameOverPlaysTheFailSoundAndRestartsTwoSecondsLater()
    {
        // After GameOver the player stays put through 1.9 s; 0.2 s later the level has been
        // rebuilt at the start.
        Assert.Contains("player at (3.00, -2.00)", Play("game 0", "wait 0.3", "at 3 -2", "enter GameOver", "wait 1.9"));
        Assert.Contains("sound: fail", output.ToString());
        Assert.Contains("player at (0.00, 0.00), rotation 0, scale 1, sprite start0", Play("wait 0.2"));
    }

    [Fact]
    public void FinishEndsTheLevelAndLaterHazardsChangeNothing()
    {
        // Finish arrives with no frame, so the screen shows the state 0.1 s after it, and the
        // panel appears between 1.4 and 1.6 s after it.
        string screen = Play("game 0 4", "wait 0.3", "down", "enter Finish", "wait 0.1");
        Assert.Contains("player at (0.35, 0.00), rotation 45, scale 1.5, sprite end0, line off, trail off", screen);
        Assert.All(Player.instance.hooks, hook => Assert.Null(hook.GetComponent<HingeJoint2D>()));
        Assert.Contains(GameObject.all, g => g.name == "FinishEffects(Clone)");
        Assert.Contains("panel hidden", Play("wait 1.3"));
        Assert.Contains("panel shown", Play("wait 0.2"));
        // A later GameOver neither restarts the level nor plays the fail sound.
        Assert.Contains("panel shown", Play("enter GameOver", "wait 2.1"));
        Assert.DoesNotContain("sound: fail", output.ToString());
    }

    [Fact]
    public void OnlyABouncyPlatformShowsTheBall()
    {
        // A Wall contact keeps the start sprite, while BouncyPlatfrom, the tag as written, shows
        // the ball.
        Assert.Contains("sprite start0", Play("game 0", "hit Wall"));
        Assert.Contains("sprite ball0", Play("hit BouncyPlatfrom"));
    }

    [Fact]
    public void LevelIsCappedAtThirtyAndDefaultsToOne()
    {
        Assert.Equal(1, Player.GetLevel());
        Assert.Equal(0, Player.GetSelection());
        Player.SetLevel(31);
        Assert.Equal(30, Player.GetLevel());
        Player.SetLevel(12);
        Assert.Equal(12, Player.GetLevel());
    }

    [Fact]
    public void ShopOpensOnTheSavedCharacter()
    {
        // A count of 0 unlocks character 2; character 0 shows unlocked too, and the others show
        // their video counts.
        PlayerPrefs.SetInt("AdSurplusNumber2", 0);
        Player.SetSelection(2);
        Assert.Contains("highlighted 2, saved 2, characters unlocked 2-videos unlocked 4-videos 5-videos 6-videos, button watch", Play("shop"));
    }

    [Fact]
    public void ShopShowsTheGreyButtonWhenNoVideoCanBeShown()
    {
        AdsSystem.GetInstance().IsVideoFlag = false;
        Assert.Contains("button grey", Play("shop"));
    }

    [Fact]
    public void ChoosingSavesOnlyAnUnlockedCharacter()
    {
        PlayerPrefs.SetInt("AdSurplusNumber1", 0);
        Assert.Contains("highlighted 1, saved 1", Play("shop", "select 1"));
        // A locked character is highlighted, but the saved selection stays 1.
        Assert.Contains("highlighted 2, saved 1", Play("select 2"));
    }

    [Fact]
    public void PreviewAlternatesTheHighlightedCharactersTwoFrames()
    {
        Assert.Contains("animation anim6", Play("shop", "select 3", "wait 0.3"));
        Assert.Contains("animation anim7", Play("wait 0.2"));
        Assert.Contains("animation anim6", Play("wait 0.2"));
    }

    [Fact]
    public void WatchedVideosUnlockAndSelectTheCharacterForTheNextLevel()
    {
        // Character 1 needs two videos: one leaves 1-videos, and the second unlocks and saves it,
        // so the next level starts on start1.
        Assert.Contains("highlighted 1, saved 0, characters unlocked 1-videos", Play("shop", "select 1", "watch"));
        Assert.Contains("saved 1, characters unlocked unlocked 3-videos", Play("watch"));
        Assert.Contains("sprite start1", Play("game 0"));
    }

    [Fact]
    public void OnlyASucceededVideoCounts()
    {
        Play("shop", "select 1");
        // A FAILURE status leaves the count at 2.
        UnityEngine.Object.FindObjectOfType<Shop>().VideoCallback(CallBackStatus.FAILURE.ToString());
        Assert.Contains("characters unlocked 2-videos", Play("wait 0.02"));
    }
}
