using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The stand-in's world is shared by every test in the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example, which loads the whole scene as Unity would once per run, as its own process
/// with an input script, and reads what it prints.
/// </summary>
public sealed class Run
{
    public readonly string Output;

    public Run(string script)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        using (Process process = Process.Start(start))
        {
            process.StandardInput.Write(script);
            process.StandardInput.Close();
            Output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
        }
        Assert.DoesNotContain("Exception", Output);
    }

    /// <summary>
    /// The text of each `show`, in order.
    /// </summary>
    public string[] Shows => Regex.Split(Output, "^show ", RegexOptions.Multiline).Skip(1).ToArray();

    /// <summary>
    /// The value of key=value in a line of the n-th show that starts with the given word.
    /// </summary>
    public string Value(int show, string line, string key)
    {
        string text = Shows[show].Split('\n').First(x => x.StartsWith(line));
        return Regex.Match(text, "(^| )" + Regex.Escape(key) + "=(\"[^\"]*\"|\\([^)]*\\)|\\S+)").Groups[2].Value.Trim('"');
    }

    public float Number(int show, string line, string key)
    {
        return float.Parse(Value(show, line, key).Split('/')[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The enemy lines of the n-th show.
    /// </summary>
    public string[] Enemies(int show)
    {
        return Shows[show].Split('\n').Where(x => x.StartsWith("enemy ")).ToArray();
    }
}

/// <summary>
/// In-process tests build only the objects they need, and destroy them after.
/// </summary>
public abstract class World : IDisposable
{
    private readonly List<GameObject> made = new List<GameObject>();

    protected GameObject Make(string name, string tag = "Untagged", int layer = 0)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.tag = tag;
        go.layer = layer;
        made.Add(go);
        return go;
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Host.Frame(1 / 60f);
    }

    protected static void Seconds(float seconds)
    {
        Frames((int)Math.Ceiling(seconds * 60));
    }

    /// <summary>
    /// What the stand-in logs while the action runs.
    /// </summary>
    protected static string Logged(Action action)
    {
        TextWriter log = Host.Log;
        var written = new StringWriter();
        Host.Log = written;
        try
        {
            action();
        }
        finally
        {
            Host.Log = log;
        }
        return written.ToString();
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
            UnityEngine.Object.Destroy(go);
    }
}
