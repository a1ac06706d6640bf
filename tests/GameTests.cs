/*
 * Plays Game through the same text commands as the console and checks either the screen text it
 * returns or the engine's roots directly. xUnit builds a new GameTests for each test, and with it
 * a new Game whose LoadScene clears the roots. Static fields outside the roots, such as
 * RoundManager.score or the modifiers, are not cleared by LoadScene.
 */
using System.Linq;
using System.Text.RegularExpressions;
using SpaceBattle;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// After start-up the Score Icon has no sprite and Mode has no text, so both print nothing
    /// after the colon. The aim is the player's 180-degree turn.
    /// </summary>
    private const string StartScreen = "Score Icon: \nScore: 0\nMode: \naim: (0, 180, 0)\ncursor shown";
    private readonly Game game = new Game();

    /// <summary>
    /// ToList runs every command before Last picks the final screen.
    /// </summary>
    private string Play(string commands) => commands.Split('\n').Select(game.Run).ToList().Last();

    /// <summary>
    /// Root-level chicken transforms, whether active or not. Templates were removed from the roots,
    /// so they never count.
    /// </summary>
    private static Transform[] Chickens() => Engine.roots.Where(root => root.CompareTag("Chicken")).ToArray();

    /// <summary>
    /// The Player is built first, so it is roots[0]. The gun is the Weapon's first child.
    /// </summary>
    private static Transform Gun() => Engine.roots[0].Find("Cameras/Normal Camera/Weapon").children[0];

    /// <summary>
    /// Reads the number between "&gt;x" and "&lt;", so "&gt;x1.2&lt;" gives "1.2".
    /// </summary>
    private static string[] Modifiers(string screen) => Regex.Matches(screen, @">x([\d.]+)<").Select(match => match.Groups[1].Value).ToArray();

    [Fact]
    public void TimerCountsDownInFixedStepsThenStartsAgain()
    {
        Timer timer = new Timer();
        float time = 0;
        // Three steps of 0.05 count, the fourth reports the end, and the fifth starts again,
        // leaving 0.03 behind.
        Assert.Equal(new[] { true, true, true, false, true }, Enumerable.Range(0, 5).Select(_ => timer.Counting(ref time, 0.05f)));
        Assert.Equal(0.03f, time, 3);
    }

    [Fact]
    public void SceneStartsRunningWithTheCursorShownNoModeAndTheMenuClosed()
    {
        RoundManager.score = 5;
        Assert.Equal(StartScreen, new Game().Run("wait 3"));
    }

    [Fact]
    public void OptionsShowWhileTuningAndApply()
    {
        // A life slider of 1.2 is expected to show and apply as 2, while a speed of 1.5 stays 1.5.
        string screen = Play("Escape\nIsTuning true\nlifeStocksSlider 1.2\nchickesSpeedSlider 1.5\nSetOptionsValues");
        Assert.Contains("aimSensetivitySlider: 1\nchickesSpeedSlider: 1.5\nspawnTimeSlider: 2\ntimePerRoundSlider: 30\nlifeStocksSlider: 2\n", screen);
        Assert.Equal((1.5f, 2), (ChickenBehaviour.moveSpeedModifier, RoundManager.lifes));
    }

    [Fact]
    public void TimedRoundCountsDownSpawnsAndShowsTheResult()
    {
        Assert.Contains("Score Icon: Clock\nScore: 0\nMode: 1\n", Play("timePerRoundSlider 3\nspawnTimeSlider 1\nSetOptionsValues\nSetGameModeTimed\nwait 2"));
        Assert.Single(Chickens());
        Assert.Contains("Result: Resultado: 0\n", Play("wait 2"));
    }

    [Fact]
    public void LivesRoundLosesALifePerEscapedChickenAndEndsAtZero()
    {
        Assert.Contains("Score Icon: Heart\nScore: 0\nMode: 1\n", Play("lifeStocksSlider 1\nchickesSpeedSlider 2\nspawnTimeSlider 0.5\nSetOptionsValues\nSetGameModeLifeStocks"));
        Assert.Contains("Result: Resultado: 0\nScore Icon: Heart\nScore: 0\nMode: 0\n", Play("wait 6"));
    }

    [Fact]
    public void TrainingShowsItsPanelAndKeysSpawnChickens()
    {
        Assert.Matches("^Display: Velocidade Galinha(.|\n)*\nChicken at .*\nRunner Chicken at .*\n.*Chicken at ", Play("SetGameModeTrainning\nQ\nW\nE"));
    }

    [Fact]
    public void TuningKeysChangeSpeedAndSensitivityOnTheDisplayWithinTheirBounds()
    {
        // Both Display modifiers start at 1. Alpha8, Plus and Alpha0 raise them, and Alpha7, Minus
        // and Alpha9 lower them. Fifteen presses of each raising key cap them at 2, and
        // twenty-five presses of each lowering key stop them at 0.1.
        Assert.Equal(new[] { "1.2", "1.1" }, Modifiers(Play("SetOptionsValues\nSetGameModeTrainning\nAlpha8\nPlus\nAlpha0")));
        Assert.Equal(new[] { "1", "1" }, Modifiers(Play("Alpha7\nMinus\nAlpha9")));
        Assert.Equal(new[] { "2", "2" }, Modifiers(Play(string.Join("\n", Enumerable.Repeat("Alpha8\nAlpha0", 15)))));
        Assert.Equal(new[] { "0.1", "0.1" }, Modifiers(Play(string.Join("\n", Enumerable.Repeat("Alpha7\nAlpha9", 25)))));
    }

    [Fact]
    public void ChickenWalksForwardAndDiesAtZeroHitPoints()
    {
        Play("SetOptionsValues\nQ\nwait 1");
        Assert.True(Chickens()[0].GetComponent<Animator>().GetBool("Walk"));
        // A chicken of speed 1 spawned by Q has walked about 1 along z after 1 s.
        Assert.Equal(1f, Chickens()[0].position.z, 2);
        // Alpha2 selects the Rifle, whose damage of 2 matches the chicken's 2 hit points, so one
        // shot kills it.
        Assert.Contains("Score: 1\n", Play("Alpha2\nSpace\nwait 0.02"));
        Assert.Single(Engine.roots, root => root.gameObject.name == "Explosion");
        Play("wait 5");
        Assert.DoesNotContain(Engine.roots, root => root.gameObject.name == "Explosion");
    }

    [Fact]
    public void RunnerRunsAndScoresTwoInTheScoreText()
    {
        Assert.Contains("Score: 0\n", Play("W\nwait 0.02"));
        Assert.True(Chickens()[0].GetComponent<Animator>().GetBool("Run"));
        Assert.Contains("Score: 2\n", Play("Space\nwait 0.02"));
    }

    [Fact]
    public void ShotFromTheCameraDamagesTheChickenKicksTheGunAndWaitsForTheCooldown()
    {
        Play("Q\nSpace\nSpace");
        Assert.Equal(-5, Gun().localEulerAngles.x);
        Assert.True(Gun().localPosition.z > 0 && Gun().Find("Anchor").position.y > 0);
        Assert.Single(Chickens());
        Play("wait 0.5\nSpace\nAlpha2\nQ\nwait 1\nSpace\nwait 0.02");
        Assert.Empty(Chickens());
        Assert.Equal("Rifle", Gun().gameObject.name);
    }

    [Fact]
    public void MouseTurnsTheAimScaledByTheSensitivity()
    {
        // With sensitivity 2 and the slider at 1, mouse 10 5 turns the yaw from 180 to 200 and the
        // pitch to -10. With the slider at 2 the factor is 4, so the yaw goes from 200 to 240 and
        // the pitch from -10 to -110, which is clamped to -90.
        Assert.Contains("aim: (-10, 200, 0)", Play("SetOptionsValues\nmouse 10 5"));
        Assert.Contains("aim: (-90, 240, 0)", Play("aimSensetivitySlider 2\nSetOptionsValues\nmouse 10 25"));
    }

    [Fact]
    public void EscapePausesWithTheMenuAndHidesTrainingUntilResumed()
    {
        // Paused output begins with the menu's first label and ends with paused. After a second
        // Escape and a frame, it begins with the Display and ends with the cursor shown.
        Assert.Matches("^aimSensetivitySlider: (.|\n)*paused$", Play("SetGameModeTrainning\nEscape"));
        Assert.Matches("^Display: (.|\n)*shown$", Play("Escape\nwait 0.02"));
    }

    [Fact]
    public void UpdateCursorHidesAndShowsTheCursor()
    {
        Assert.EndsWith("cursor hidden", Play("UpdateCursor"));
        Assert.EndsWith("cursor shown", Play("UpdateCursor"));
    }

    [Fact]
    public void ReloadStartsANewRoundFromZeroAndQuitEnds()
    {
        Assert.Contains("Score: 2\n", Play("W\nSpace\nQ\nQ\nQ\nQ\nEscape"));
        Assert.Equal(StartScreen, Play("ReloadScene"));
        Play("spawnTimeSlider 0.1\nSetOptionsValues\nSetGameModeTimed\nwait 1");
        Assert.NotEmpty(Chickens());
        Play("QuitGame");
        Assert.True(Application.quitCalled);
    }

    [Fact]
    public void NoFifthChickenSpawnsWhileFourAreAlive()
    {
        Play("spawnTimeSlider 0.1\nchickesSpeedSlider 0.1\nSetOptionsValues\nSetGameModeTimed\nwait 2");
        // A 0.1 s spawn time over 2 s would allow far more than four slow chickens.
        Assert.Equal(4, Chickens().Length);
    }

    [Fact]
    public void UnknownCommandChangesNothing()
    {
        // An unknown command runs no frame, so a later wait 0 sees the same screen.
        string screen = Play("Q\nwait 0");
        Assert.Equal("unknown command: jump", Play("jump"));
        Assert.Equal(screen, Play("wait 0"));
    }
}
