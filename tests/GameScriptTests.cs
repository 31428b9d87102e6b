/*
 * Drives the real GameScript through the example's scene (SceneBuilder), its commands (Program.Run)
 * and the engine stand-in's frame loop: one test a job, then the rules those jobs rest on.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test drives the same static state (Program.Script, GameManager.Instance, PlayerPrefs,
/// Time.timeScale), which is why parallel test runs are turned off for the assembly. Each test
/// boots a fresh run before it asserts anything.
/// </summary>
public class GameScriptTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this captured console output starts empty
    /// every time. The ad and store-link assertions search this text.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// This is read anew on each use because the "next" command and RestartGame rebuild the scene
    /// with a new GameScript. Tests re-read it after a rebuild, as at 194 and 408.
    /// </summary>
    static GameScript Script => Program.Script;
    static GameManager Manager => GameManager.Instance;
    static string TextOf(GameObject g) => g.GetComponent<Text>().text;
    /// <summary>
    /// The bottles are looked up by tag on every call, so the array reflects the current scene. It
    /// holds 96 right after start.
    /// </summary>
    static GameObject[] Bottles => GameObject.FindGameObjectsWithTag("bottle");

    /// <summary>A new run with the level saved (none for a first launch), after its first frame.</summary>
    GameScript Boot(int? level)
    {
        // The console is redirected before the run boots so that output from the first frame is
        // also captured.
        Console.SetOut(log);
        Engine.Boot(SceneBuilder.Build);
        // The level is saved after Boot and before the first frame. The start test at 122 shows
        // that values set at this point are what the start screen displays.
        if (level.HasValue) PlayerPrefs.SetInt("LevelCount", level.Value);
        Engine.Frame();
        return Script;
    }

    /// <summary>Tapped in, with the rod up and shooting allowed.</summary>
    GameScript Play(int? level = null)
    {
        GameScript script = Boot(level);
        // The Wait(2.5f) adds up the 0.9 s and 1.6 s steps of the theory at 146. By then the rod
        // has risen to 4.21 and isAllowed is true.
        Engine.Tap();
        Engine.Wait(2.5f);
        return script;
    }

    [Fact]
    public void Start_ShowsSavedLevelAndBestScore_AndPutsABreakParticleUnderEachBottle()
    {
        Console.SetOut(log);
        Engine.Boot(SceneBuilder.Build);
        PlayerPrefs.SetInt("LevelCount", 3);
        PlayerPrefs.SetInt("HighScore", 7);
        Engine.Frame();
        GameScript s = Script;

        Assert.Equal("3", TextOf(s.LevelCountText));
        Assert.Equal("3", TextOf(s.LevelNumberText));
        Assert.Equal("7", TextOf(s.BestCountText));
        Assert.Equal(0, PlayerPrefs.GetInt("IsRated", -1));
        Assert.Equal(96, Bottles.Length);
        Assert.All(Bottles, bottle =>
        {
            Transform particle = bottle.transform.GetChild(0);
            Assert.NotNull(particle.GetComponent<ParticleSystem>());
            Assert.Equal(0f, particle.localPosition.y);
            // The angle is compared to 2 decimal places because Euler angles read back through a
            // rotation carry float rounding.
            Assert.Equal(270f, particle.localEulerAngles.x, 2);
        });
    }

    /// <summary>
    /// Row one has no saved level, so the first tap sets the level to 1, with single layout 0, pin
    /// 0, second pin 2 and colour 0. At level 8 the double layout 2 is shown, with pin 15, colour 5
    /// and second pin (15 + 2) % 16 = 1, the same rule checked at 190.
    /// </summary>
    [Theory]
    [InlineData(null, false, 0, 0, 2, 0)]
    [InlineData(8, true, 2, 15, 1, 5)]
    public void FirstTap_HidesStartScreen_SetsTheLevelsLook_AndRaisesTheRodToAllowShooting(
        int? level, bool isDouble, int layout, int pin, int secondPin, int colour)
    {
        GameScript s = Boot(level);
        Engine.Tap();
        Engine.Frame();

        if (level == null) Assert.Equal(1, Manager.LevelCount);
        Assert.All(new[] { s.BestScoreText, s.BestCountText, s.MainLevelText, s.LevelNumberText, s.guideText, s.blackOverlay },
            g => Assert.False(g.activeSelf));
        Assert.Equal(s.backgroundColors[colour], s.bg.color);
        Assert.Equal(s.poleColors[colour], s.PoleMat.color);
        Assert.Same(s.PinMaterials[pin], s.BossPin.GetComponent<MeshRenderer>().material);
        Assert.Same(s.PinMaterials[secondPin], s.BossPin1.GetComponent<MeshRenderer>().material);
        Assert.Equal(s.PinColors[pin], s.particleMats[0].color);
        Assert.All(Bottles, b => Assert.Same(s.PinMaterials[pin], b.GetComponent<MeshRenderer>().material));
        // Each of the two groups of the chosen kind must have exactly one active layout, at the
        // row's index. Every layout of the other kind stays hidden.
        GameObject[][] shown = isDouble ? new[] { s.DoubleObstacles, s.DoubleObstacles1 } : new[] { s.SingleObstacles, s.SingleObstacles1 };
        GameObject[][] hidden = isDouble ? new[] { s.SingleObstacles, s.SingleObstacles1 } : new[] { s.DoubleObstacles, s.DoubleObstacles1 };
        Assert.All(shown, layouts => Assert.Equal(new[] { layout }, Enumerable.Range(0, layouts.Length).Where(i => layouts[i].activeSelf)));
        Assert.All(hidden, layouts => Assert.DoesNotContain(layouts, g => g.activeSelf));

        // At 0.9 s the rod is still at its start height and shooting is off. By 2.5 s the rod is
        // at 4.21, the layout's parent sits at y 0 and the fire button takes clicks.
        Engine.Wait(0.9f);
        Assert.Equal(SceneBuilder.RodStartHeight, s.rod[0].transform.localPosition.y);
        Assert.False(Manager.isAllowed);
        Engine.Wait(1.6f);
        Assert.Equal(4.21f, s.rod[0].transform.localPosition.y, 3);
        Assert.Equal(0f, shown[0][layout].transform.parent.position.y, 3);
        Assert.True(Manager.isAllowed);
        Assert.True(s.FireBtn.GetComponent<Image>().raycastTarget);
        Assert.True(s.FireBtn.GetComponent<Button>().interactable);
    }

    [Fact]
    public void LevelAboveTwenty_RetryReusesTheStoredDifficultyAndColours()
    {
        GameScript s = Boot(25);
        Engine.Tap();
        Engine.Frame();
        // Above level twenty these stored picks are what a retry must reproduce. They are read
        // back after RestartGame(true) rebuilds the scene.
        int difficulty = Manager.prevDifficulty, colour = Manager.prevColor, pin = Manager.prevPinColor;
        Assert.Equal(s.backgroundColors[colour], s.bg.color);
        Assert.Same(s.PinMaterials[pin], s.BossPin.GetComponent<MeshRenderer>().material);
        Assert.Same(s.PinMaterials[(pin + 2) % 16], s.BossPin1.GetComponent<MeshRenderer>().material);

        s.RestartGame(true);
        Engine.Frame();
        s = Script;
        Engine.Tap();
        Engine.Frame();

        Assert.Equal(s.backgroundColors[colour], s.bg.color);
        Assert.Same(s.PinMaterials[pin], s.BossPin.GetComponent<MeshRenderer>().material);
        // A difficulty of 0 selects the single layouts and 1 selects the double ones.
        Assert.Equal(difficulty == 0, s.SingleObstacles.Any(g => g.activeSelf));
        Assert.Equal(difficulty == 1, s.DoubleObstacles.Any(g => g.activeSelf));
    }

    [Fact]
    public void Obstacles_TurnOnTheCurrentStage_DoubleHalvesInOppositeDirections()
    {
        GameScript s = Play(8);
        Transform layout = s.DoubleObstacles[2].transform;
        float first = layout.GetChild(0).localEulerAngles.y, second = layout.GetChild(1).localEulerAngles.y;
        // IEEERemainder folds an angle into the range -180 to 180; for example 340 becomes -20.
        // The first half must turn between 20° and 180° either way, and the two halves must sum to
        // 0 mod 360, meaning they turn in opposite directions.
        Assert.InRange(Math.Abs(Math.IEEERemainder(first, 360)), 20, 180);
        Assert.Equal(0, Math.IEEERemainder(first + second, 360), 2);
        Assert.Equal(0f, s.DoubleObstacles1[2].transform.GetChild(0).localEulerAngles.y);

        // Play boots a new run, so the single-layout case at level 1 starts from a clean scene.
        s = Play(1);
        Assert.InRange(Math.Abs(Math.IEEERemainder(s.SingleObstacles[0].transform.localEulerAngles.y, 360)), 20, 180);
        Assert.Equal(0f, s.SingleObstacles1[0].transform.localEulerAngles.y);
    }

    [Fact]
    public void MoveNextPlatform_DropsTheRodAfterHalfASecond_ClearsObstaclesOnTheSixth_AndTriggersAreRestored()
    {
        GameScript s = Play();
        Transform rod = s.rod[0].transform, group = GameObject.Find("SingleObstacles").transform;
        // Shooting is switched off first so that its restoration by the platform move can be
        // observed.
        Manager.isAllowed = false;

        Program.Run("platform");
        // At 0.4 s the rod has not moved yet. By 1.1 s it has dropped one 1.44 step, from 4.21 to
        // 2.77, and shooting is back on.
        Engine.Wait(0.4f);
        Assert.Equal(4.21f, rod.localPosition.y, 3);
        Engine.Wait(0.7f);
        Assert.Equal(2.77f, rod.localPosition.y, 3);
        Assert.True(Manager.isAllowed);
        for (int platform = 2; platform <= 5; platform++)
        {
            Program.Run("platform");
            Engine.Wait(1f);
        }
        Assert.Equal(0f, group.position.y, 3);
        Program.Run("platform");
        Engine.Wait(3f);
        Assert.Equal(6, Manager.currentPlatform);
        // After six platforms the rod sits at 4.21 - 6 × 1.44 = -4.43. Only the sixth move takes
        // the obstacle group from y 0 down to -3.
        Assert.Equal(4.21f - 6 * 1.44f, rod.localPosition.y, 3);
        Assert.Equal(-3f, group.position.y, 3);

        Collider obstacle = GameObject.FindGameObjectsWithTag("Obstacle")[0].GetComponent<Collider>();
        obstacle.isTrigger = true;
        Manager.isAllowed = false;
        // Raising obstaclesTriggered makes the script clear the flag on the next frame. The
        // colliders stay triggers until somewhere between 0.9 s and 1.1 s later, when they turn
        // solid again and shooting is re-allowed.
        Manager.obstaclesTriggered = true;
        Engine.Frame();
        Assert.False(Manager.obstaclesTriggered);
        Engine.Wait(0.9f);
        Assert.True(obstacle.isTrigger);
        Engine.Wait(0.2f);
        Assert.False(obstacle.isTrigger);
        Assert.True(Manager.isAllowed);
    }

    [Fact]
    public void ChangeStages_ClearsBullets_RecoloursVisibleBottles_TurnsStages_AndRaisesTheSecondRod()
    {
        GameScript s = Play(11);
        var bullet = new GameObject("bullet") { tag = "bullet" };
        bullet.transform.SetParent(s.Gun, false);
        // A bottle with its renderer disabled is expected to get material 9, while the visible
        // bottles take material 11 at level 11.
        GameObject broken = Bottles[0];
        broken.GetComponent<MeshRenderer>().enabled = false;
        Manager.currentPlatform = 6;
        Manager.bossBottleHitCount = 3;

        Program.Run("stages");

        Assert.Equal(0, s.Gun.childCount);
        Assert.Same(s.PinMaterials[9], broken.GetComponent<MeshRenderer>().material);
        Assert.All(Bottles.Skip(1), b => Assert.Same(s.PinMaterials[11], b.GetComponent<MeshRenderer>().material));
        Assert.All(s.particleMats, m => Assert.Equal(s.PinColors[11], m.color));
        // After 6.2 s the stages have turned 180°, the platform and boss-hit counters are back to
        // 0, and the second rod is rising. Another 1.2 s brings it to world height 4.21.
        Engine.Wait(6.2f);
        Assert.Equal(180f, s.Stages.transform.localEulerAngles.y, 2);
        Assert.Equal(0, Manager.currentPlatform);
        Assert.Equal(0, Manager.bossBottleHitCount);
        Assert.True(s.rod[1].transform.localPosition.y > SceneBuilder.RodStartHeight);
        Engine.Wait(1.2f);
        Assert.Equal(4.21f, s.rod[1].transform.position.y, 3);
    }

    /// <summary>
    /// The ending count is raised on every pass. From 2 previous endings this is the third, so the
    /// menu shows, but only while IsRated is 0; a count of 0 or a stored rating keeps it hidden.
    /// </summary>
    [Theory]
    [InlineData(2, 0, true)]
    [InlineData(0, 0, false)]
    [InlineData(2, 1, false)]
    public void LevelPassed_ShowsPassScreenAfterThreeSeconds_RateMenuOnEveryThirdEndingUntilRated(
        int endingsBefore, int isRated, bool rateMenu)
    {
        GameScript s = Play();
        PlayerPrefs.SetInt("ratecount", endingsBefore);
        PlayerPrefs.SetInt("IsRated", isRated);
        PlayerPrefs.SetInt("HighScore", 12);

        Program.Run("pass");
        Assert.False(s.FireBtn.activeSelf);
        Assert.False(GameObject.Find("underFire_p").GetComponent<ParticleSystem>().isPlaying);
        // The next level is saved at once, going from 1 to 2, but the pass screen only appears
        // between 2.9 s and 3.9 s.
        Assert.Equal(2, PlayerPrefs.GetInt("LevelCount"));
        Engine.Wait(2.9f);
        Assert.False(s.LevelPassText.activeSelf);
        Engine.Wait(1f);

        Assert.All(new[] { s.LevelPassText, s.NextLevelBtn, s.blackOverlay, s.BestScoreText, s.BestCountText },
            g => Assert.True(g.activeSelf));
        Assert.Equal("12", TextOf(s.BestCountText));
        Assert.Equal(rateMenu, s.RateMenu.activeSelf);
        Assert.Equal(endingsBefore + 1, PlayerPrefs.GetInt("ratecount"));
    }

    [Fact]
    public void RateNow_StoresRatedAndOpensTheStore_RateLaterOnlyHidesTheMenu()
    {
        GameScript s = Boot(null);
        s.ShowRateMenu();
        Program.Run("ratelater");
        Assert.False(s.RateMenu.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("IsRated"));

        s.ShowRateMenu();
        Program.Run("ratenow");
        Assert.False(s.RateMenu.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("IsRated"));
        // "ratenow" logs a store link built from Application.identifier, and this line looks for
        // it in the captured output.
        Assert.Contains("details?id=" + Application.identifier, log.ToString());
    }

    [Fact]
    public void SecondChance_RingRunningOutFailsTheLevel()
    {
        GameScript s = Play();
        Program.Run("chance");
        // The chance ring runs for about 5 s. The fail text appears between 4.9 s and 5.1 s with
        // the continue button gone, and the failure is counted 5.1 s after that.
        Engine.Wait(4.9f);
        Assert.False(s.LevelFailText.activeSelf);
        Engine.Wait(0.2f);
        Assert.True(s.LevelFailText.activeSelf);
        Assert.False(s.continueBtn.activeSelf);
        Assert.InRange(s.ChanceTime.fillAmount, 0.9f, 1f);
        Engine.Wait(5.1f);
        Assert.Equal(1, Manager.levelFailedCount);
    }

    [Fact]
    public void SecondChance_ContinueWithNoVideoFailsTheLevel()
    {
        GameScript s = Play();
        Program.Run("chance");
        // With no rewarded video available, "continue" fails the level immediately, clears both
        // chance flags and pauses time.
        Program.Run("continue");
        Assert.True(s.LevelFailText.activeSelf);
        Assert.False(Manager.rewardedFailed);
        Assert.False(Manager.secondChance);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void SecondChance_RewardResumesPlay_AndAllowsShootingASecondLater()
    {
        GameScript s = Play();
        Program.Run("chance");
        new GameObject("bullet") { tag = "bullet" }.transform.SetParent(s.Gun, false);
        // Setting reward is picked up on the next frame. Play resumes, any bullets under the gun
        // are removed, and shooting returns about 1 s later.
        Manager.reward = true;
        Engine.Frame();

        Assert.All(new[] { s.blackOverlay, s.continueBtn, s.cancelBtn, s.LevelFailText }, g => Assert.False(g.activeSelf));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Manager.continuedAlready);
        Assert.Equal(0, s.Gun.childCount);
        Engine.Wait(0.9f);
        Assert.False(Manager.isAllowed);
        Engine.Wait(0.2f);
        Assert.True(Manager.isAllowed);
    }

    [Fact]
    public void CancelFunction_ShowsFailScreenWithPercentage_PausesAndSaves_AdOnEverySecondFailure()
    {
        GameScript s = Play();
        // Given 50, the fail screen is expected to read "52%".
        Program.Run("bottles", "50");
        GameObject.Find("gun").GetComponent<Animator>().SetBool("vibrator", true);
        PlayerPrefs.SetInt("LevelCount", 5);
        // Starting from a completion count of 1, the first cancel shows no ad and leaves the count
        // at 1. The second cancel shows a Unity Ads interstitial and resets the count to 0.
        Manager.levelCompCount = 1;

        Program.Run("cancel");
        Assert.All(new[] { s.LevelFailText, s.PercentageText, s.restartBtn, s.blackOverlay }, g => Assert.True(g.activeSelf));
        Assert.False(s.FireBtn.activeSelf);
        Assert.Equal("52%", TextOf(s.PercentageText));
        Assert.Equal(0f, Time.timeScale);
        // Failing saves level 1, stops the gun animation, empties the meter and pauses time.
        Assert.Equal(1, PlayerPrefs.GetInt("LevelCount"));
        Assert.False(GameObject.Find("gun").GetComponent<Animator>().GetBool("vibrator"));
        Assert.Equal(0f, GameObject.Find("meter").GetComponent<Image>().fillAmount);
        Assert.False(Manager.isAllowed || Manager.MoveStatus);
        Assert.DoesNotContain("Ad:", log.ToString());
        Assert.Equal(1, Manager.levelCompCount);

        Program.Run("cancel");
        Assert.Contains("Ad: Unity Ads interstitial shown", log.ToString());
        Assert.Equal(0, Manager.levelCompCount);
    }

    [Fact]
    public void RestartGame_ResetsStateAndRebuildsTheScene_AdOnEverySecondCompletionAlternatingNetworks()
    {
        GameScript s = Play();
        GameManager m = Manager;
        m.score = 5; m.bottleCount = 9; m.currentPlatform = 3; m.stageCount = 1; m.maxPlatform = 2;
        m.LevelFinished = true; m.endOnce = true; m.continuedAlready = true;
        Time.timeScale = 0f;

        // "next" builds a new GameScript but keeps the same GameManager. It resets the score and
        // counters, sets maxPlatform to 6, restores time and raises the completion count to 1.
        Program.Run("next");
        GameScript fresh = Script;
        Assert.NotSame(s, fresh);
        Assert.Same(m, Manager);
        Assert.True(fresh.guideText.activeSelf);
        Assert.True(m.GameStarted);
        Assert.Equal(new[] { 0, 0, 0, 0, 6 }, new[] { m.score, m.bottleCount, m.currentPlatform, m.stageCount, m.maxPlatform });
        Assert.False(m.LevelFinished || m.endOnce || m.continuedAlready || m.MoveStatus || m.isRestarting);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, m.levelCompCount);
        // "restart" marks isRestarting and does not add to the completion count.
        Program.Run("restart");
        Assert.True(m.isRestarting);
        Assert.Equal(1, m.levelCompCount);
        Assert.DoesNotContain("Ad:", log.ToString());

        // The second completion shows a Unity Ads interstitial. The fourth shows and loads an
        // AdMob interstitial, so the ad networks alternate.
        Program.Run("next");
        Assert.Contains("Ad: Unity Ads interstitial shown", log.ToString());
        Assert.DoesNotContain("AdMob", log.ToString());
        Program.Run("next");
        Program.Run("next");
        Assert.Contains("Ad: AdMob interstitial shown", log.ToString());
        Assert.Contains("Ad: AdMob interstitial loaded", log.ToString());
    }
}
