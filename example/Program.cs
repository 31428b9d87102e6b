/*
 * The example's start: plays the engine's part for GameScript. It boots the engine with the scene
 * that SceneBuilder builds, then reads one command a line from standard input, runs frames of the
 * engine's fixed step and prints one line of what the scene now shows.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const string Commands = "tap, wait SECONDS, platform, stages, pass, chance, bottles N, " +
        "continue, cancel, restart, next, ratenow, ratelater";

    /// <summary>The scene's GameScript, a new one after each reload.</summary>
    public static GameScript Script => GameObject.Find("GameScript").GetComponent<GameScript>();

    public static void Main()
    {
        Engine.Boot(SceneBuilder.Build);
        Engine.Frame();
        Console.WriteLine(Status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine(Run(words) ? Status() : "unknown command '" + line.Trim() + "'; commands: " + Commands);
        }
    }

    /// <summary>Carries out one command and runs one frame after it, or the frames of a wait.</summary>
    public static bool Run(params string[] words)
    {
        GameScript script = Script;
        GameManager manager = GameManager.Instance;
        string argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "tap": Engine.Tap(); break;
            case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Engine.Wait(seconds);
                return true;
            // What the game's other scripts do on clearing a platform, hitting the last boss pin,
            // passing the level, hitting an obstacle and breaking bottles.
            case "platform": script.MoveNextPlatform(); break;
            case "stages":
                manager.stageCount = 1;
                script.ChangeStages();
                break;
            case "pass":
                manager.LevelFinished = true;
                PlayerPrefs.SetInt("LevelCount", manager.LevelCount + 1);
                break;
            case "chance":
                manager.secondChance = true;
                manager.isAllowed = false;
                script.blackOverlay.SetActive(true);
                script.continueBtn.SetActive(true);
                script.cancelBtn.SetActive(true);
                Time.timeScale = 0f;
                break;
            case "bottles" when int.TryParse(argument, out int count): manager.bottleCount = count; break;
            // The UI buttons.
            case "continue": script.ContinueFunction(); break;
            case "cancel": script.CancelFunction(); break;
            case "restart": script.RestartGame(true); break;
            case "next": script.RestartGame(false); break;
            case "ratenow": script.RateNow(); break;
            case "ratelater": script.RateLater(); break;
            default: return false;
        }
        Engine.Frame();
        return true;
    }

    static string Status()
    {
        GameScript s = Script;
        GameManager m = GameManager.Instance;
        var screens = new[] { s.blackOverlay, s.guideText, s.MainLevelText, s.LevelNumberText, s.BestScoreText,
            s.BestCountText, s.LevelCountText, s.FireBtn, s.LevelPassText, s.LevelFailText, s.PercentageText,
            s.NextLevelBtn, s.restartBtn, s.continueBtn, s.cancelBtn, s.RateMenu };
        var shown = screens.Where(g => g.activeInHierarchy).Select(g =>
            g.GetComponent<Text>() is Text t ? g.name + "=" + t.text
            : g == s.FireBtn && !g.GetComponent<Button>().interactable ? g.name + "(locked)" : g.name);
        Transform rod = s.rod[m.stageCount].transform;
        var groups = new[] { "SingleObstacles", "SingleObstacles1", "DoubleObstacles", "DoubleObstacles1" }
            .Select(n => n + "=" + F(GameObject.Find(n).transform.position.y));
        return "level " + m.LevelCount + " | " + string.Join(" ", shown)
            + (m.secondChance ? " | ring " + F(s.ChanceTime.fillAmount) : "")
            + " | rod" + m.stageCount + " y=" + F(rod.localPosition.y) + " turn=" + F(rod.localEulerAngles.y)
            + " | " + string.Join(" ", groups) + " | Stages turn=" + F(s.Stages.transform.localEulerAngles.y)
            + " | time x" + F(Time.timeScale);
    }

    static string F(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);
}
