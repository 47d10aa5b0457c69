// Shared start of every test: a fresh engine, cleared PlayerPrefs, a fixed seed and scene 0, loaded
// through the example's builders; any exception that the frames report fails the test.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly List<string> log = new List<string>();
    readonly List<string> exceptions = new List<string>();

    static GameTest()
    {
        string data = Path.Combine(Path.GetTempPath(), "racing-game-tests-" + Environment.ProcessId);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        Scenes.Register();
    }

    protected GameTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
        EngineHost.Reset();
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
        Application.logMessageReceived += OnLog;
        EngineHost.LoadScene(0);
        EngineHost.Frame();
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        log.Add(condition);
        if (type == LogType.Exception) exceptions.Add(condition + "\n" + stackTrace);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Assert.Empty(exceptions);
    }

    /// <summary>Runs example commands, one a line.</summary>
    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) Commands.Run(line);
    }

    protected static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    /// <summary>The text of the first active Text or TextMesh of that name.</summary>
    protected static string TextOf(string name)
    {
        Text text = Object.FindObjectsOfType(typeof(Text)).Cast<Text>().FirstOrDefault(t => t.name == name);
        if (text) return text.text;
        TextMesh mesh = Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>().FirstOrDefault(t => t.name == name);
        return mesh ? mesh.text : null;
    }

    protected static bool HasButton(string name)
    {
        return Object.FindObjectsOfType(typeof(Button)).Cast<Button>().Any(b => b.name == name && b.enabled);
    }

    /// <summary>Starts the game afresh from scene 0 (persistent objects too), keeping PlayerPrefs.</summary>
    protected static void Relaunch()
    {
        EngineHost.Reset();
        EngineHost.LoadScene(0);
        EngineHost.Frame();
    }

    /// <summary>Takes the exceptions the frames reported so far, for a test of an error path.</summary>
    protected List<string> TakeExceptions()
    {
        List<string> taken = new List<string>(exceptions);
        exceptions.Clear();
        return taken;
    }
}
