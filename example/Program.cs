/*
 * Runs a scripted game session from standard input. Main fixes the culture, builds the scene and
 * then hands the input to Run, which reads lines until input ends or the game asks to quit. Each
 * line is cut at '#', split into words and passed to Command, which checks the command, key and
 * number before acting. Every frame goes through Frame, which steps the host by a fixed 1/60 s and
 * then clears the input, so held keys must be set again before each frame. Show reads Scene's
 * static fields and resets the draw and impulse counters it reports.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of a Unity run: loads the scene, then plays the input script from standard
/// input one command a line, running frames of 1/60 s, and prints what the game shows.
/// </summary>
public static class Program
{
    const float FrameTime = 1 / 60f;

    public static void Main()
    {
        // Numbers formatted without an explicit culture, such as those turned into text by string
        // concatenation in Show, then print the same on every machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Must come before Run, because Show reads the hero and HUD fields that Build fills.
        Scene.Build();
        Run(Console.In);
    }

    static void Run(TextReader script)
    {
        string line;
        int number = 0;
        // QuitRequested is tested before reading, so no further line is consumed once the game
        // asks to quit.
        while (!Host.QuitRequested && (line = script.ReadLine()) != null)
        {
            // Blank and comment-only lines are counted too, so error messages give the line's
            // place in the script itself.
            number++;
            // Splitting on a null separator array splits on any whitespace, and empty entries are
            // dropped, so "hold  W 0.5  # run" gives hold, W and 0.5.
            string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            // A bad line is reported and skipped, and the script carries on with the next line.
            string error = Command(words);
            if (error != null)
                Console.WriteLine("error: line " + number + ": " + error);
        }
    }

    /// <summary>
    /// Carries out one command, or says what is wrong with it.
    /// </summary>
    static string Command(string[] words)
    {
        if (Array.IndexOf(new[] { "press", "hold", "turn", "wait", "seed", "show" }, words[0]) < 0)
            return "unknown command '" + words[0] + "'";
        KeyCode key = KeyCode.None;
        float number = 0;
        bool needsKey = words[0] == "press" || words[0] == "hold";
        // Key names are case-insensitive, but Enum.TryParse also accepts plain numbers, so a word
        // starting with a digit is rejected: "5" fails while "Alpha5" passes.
        if (needsKey && (words.Length < 2 || !Enum.TryParse(words[1], true, out key) || key == KeyCode.None || char.IsDigit(words[1][0])))
            return "unknown key '" + (words.Length < 2 ? "" : words[1]) + "'";
        // For hold the number follows the key, as in "hold W 0.5", which reads words[2]; wait,
        // turn and seed read words[1].
        int numberAt = needsKey ? 2 : 1;
        // Only hold, turn, wait and seed need a number; extra words after press or show are
        // ignored.
        bool needsNumber = words[0] != "press" && words[0] != "show";
        if (needsNumber && (words.Length <= numberAt || !float.TryParse(words[numberAt], NumberStyles.Float, CultureInfo.InvariantCulture, out number)))
            return "'" + words[0] + "' needs a number";
        switch (words[0])
        {
            case "press":
                Frames(1, new[] { key });
                break;
            case "hold":
                Frames(Count(number), new[] { key });
                break;
            case "turn":
                // The number goes in alongside no keys, and Frame clears the input afterwards, so
                // a turn lasts exactly one frame.
                Host.SetInput(new KeyCode[0], number);
                Frame();
                break;
            case "wait":
                Frames(Count(number), new KeyCode[0]);
                break;
            case "seed":
                // The cast truncates toward zero: "seed 3.9" seeds with 3.
                UnityEngine.Random.InitState((int)number);
                break;
            default:
                Show();
                break;
        }
        return null;
    }

    /// <summary>
    /// Rounds to the nearest whole frame, with a minimum of one: 0.5 s gives 30 frames, while 0.001
    /// s, zero or a negative time gives 1.
    /// </summary>
    static int Count(float seconds)
    {
        return Math.Max(1, (int)Math.Round(seconds / FrameTime));
    }

    static void Frames(int count, KeyCode[] held)
    {
        // A quit requested mid-hold ends the run of frames early.
        for (int i = 0; i < count && !Host.QuitRequested; i++)
        {
            Host.SetInput(held);
            Frame();
        }
        // Clearing here also covers the early exit, so the next command starts with no key held.
        Host.SetInput(new KeyCode[0]);
    }

    static void Frame()
    {
        Host.Frame(FrameTime);
        // Input is cleared after each step, so a key lasts one frame unless Frames sets it again.
        Host.SetInput(new KeyCode[0]);
    }

    static void Show()
    {
        YasuoProperty hero = Scene.Hero.property;
        Console.WriteLine("show t=" + F(Time.time));
        Console.WriteLine("hero pos=" + hero.transform.position + " facing=" + F(hero.transform.eulerAngles.y, "F0")
            + " health=" + F(hero.health, "F0") + "/" + F(hero.healthMax, "F0") + " grounded=" + hero.isGrounded
            + " Q=" + hero.Q_Layer + " attackStopping=" + hero.attackStopping + " E_Dashing=" + hero.E_Dashing
            + " R_Releasing=" + hero.R_Releasing + " canControl=" + Scene.Hero.canControl + " dead=" + hero.IsDead);
        // Each HUD takes its letter from "QWER" by index, so this relies on SkillHuds having at
        // most four entries, as Scene builds it.
        string skills = string.Join(" ", Scene.SkillHuds.Select((hud, i) => "QWER"[i] + "=" + F(hud.mask.fillAmount) + "\"" + hud.text.text + "\""));
        int enemyBars = UnityEngine.Object.FindObjectsOfType<Hud_HealthBar>().Count(x => x.forEnemy);
        Console.WriteLine("hud combo=\"" + Scene.Combo.text + "\" " + Scene.Combo.color + " " + skills
            + " Qstage=" + F(Scene.QStage.fillAmount) + (Scene.QStage.enabled ? "" : "(hidden)")
            + " heroBar=" + F(Scene.HeroBar.fillAmount) + " enemyBars=" + enemyBars
            + " gameOver=" + Scene.Hero.gameOverText.activeSelf + " cameraX=" + F(CameraManager.instance.X_Axis_Value, "F0"));
        // Only enemies active in the hierarchy are listed; pooled, deactivated ones are skipped.
        foreach (GameObject enemy in EnemyManager.activeEnemies.Where(x => x.activeInHierarchy))
        {
            Entity entity = enemy.GetComponent<Entity>();
            Console.WriteLine("enemy pos=" + enemy.transform.position + " health=" + F(entity.health, "F0") + "/" + F(entity.healthMax, "F0")
                + " layer=" + enemy.layer + " stiff=" + entity.stiff + " knockOff=" + entity.knockOff);
        }
        var pooled = UnityEngine.Object.FindObjectsOfType<RecyclableGameObject>();
        // Prints one line for every pool type, even an empty one, such as "sounds: " with nothing
        // after it; names are grouped, sorted and counted.
        foreach (RecyclableGameObject.Type type in Enum.GetValues(typeof(RecyclableGameObject.Type)))
        {
            var names = pooled.Where(x => x._Type == type).GroupBy(x => x.name).OrderBy(x => x.Key).Select(x => x.Key + " x" + x.Count());
            Console.WriteLine(type.ToString().ToLowerInvariant() + "s: " + string.Join(", ", names));
        }
        Console.WriteLine("draws=" + Graphics.drawCount + " impulses=" + CinemachineImpulseSource.impulseCount);
        // The counters are reset after printing, so each show reports only what happened since the
        // previous show.
        Graphics.drawCount = 0;
        CinemachineImpulseSource.impulseCount = 0;
    }

    /// <summary>
    /// Two decimals by default and F0 for whole numbers: 0.5 gives "0.50", and 99.6 with F0 gives
    /// "100".
    /// </summary>
    static string F(float value, string format = "F2")
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }
}
