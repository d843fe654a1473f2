// Base of the tests: each test starts from a fresh engine, fresh game statics and its own save
// folder, and builds the scene through the example's code, as `dotnet run --project example` does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("TGSDK_NO_ADS", null);
        Environment.SetEnvironmentVariable("GAME_LANGUAGE", null);
        NewRun();
    }

    /// <summary>A new run of the program over the same save folder: engine and game statics fresh.</summary>
    protected void NewRun()
    {
        StandIn.Reset();
        ResetStatics(typeof(SceneControl).Assembly);
        StandIn.SaveDir = SaveDir;
    }

    /// <summary>Builds the scene and runs the first frame, as the start does.</summary>
    protected void Start()
    {
        GameScene.Build();
        StandIn.Frame();
    }

    /// <summary>The start, with today's sign-in claimed (50 coins) so that its pop-up leaves the home screen.</summary>
    protected void StartHome()
    {
        Start();
        Click("UI_Sign/Panel/Claim");
        Wait(1f);
        Assert.Null(Find("UI_Sign/Panel"));
    }

    protected static void Wait(float _seconds) { StandIn.Wait(_seconds); }

    protected static void Click(string _path, float? _x = null, float? _y = null)
    {
        Assert.True(StandIn.Click(_path, _x, _y), "nothing to click at " + _path);
    }

    /// <summary>Runs _act with the console caught; gives what it printed (Debug.Log and the device's calls).</summary>
    protected static string Logged(Action _act)
    {
        TextWriter stdout = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { _act(); } finally { Console.SetOut(stdout); }
        return log.ToString();
    }

    /// <summary>How many lines of a screen (StandIn.Show) contain _what.</summary>
    protected static int Count(string _screen, string _what)
    {
        return _screen.Split('\n').Count(l => l.Contains(_what));
    }

    protected static GameObject Find(string _path) { return StandIn.Find(_path); }

    protected static string TextAt(string _path)
    {
        GameObject go = Find(_path);
        Assert.True(go != null, "nothing at " + _path);
        return go.GetComponent<Text>().text;
    }

    protected static DataManager Data { get { return SimpleSingleton<DataManager>.Instance; } }

    public void Dispose()
    {
        StandIn.Reset();
        try { Directory.Delete(SaveDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }

    static readonly Type[] Singletons = { typeof(SimpleSingleton<>), typeof(MonoSingleton<>) };

    /// <summary>Clears every static of the game's classes and of its singletons, then re-runs their initializers.</summary>
    static void ResetStatics(Assembly _game)
    {
        foreach (Type t in _game.GetTypes())
        {
            if (t.IsGenericTypeDefinition)
                continue;
            Clear(t);
            foreach (Type def in Singletons)
            {
                Type closed;
                try { closed = def.MakeGenericType(t); } catch (ArgumentException) { continue; }
                Clear(closed);
            }
        }
    }

    // Each static's value when the test process first saw it: what a new run of the program starts with.
    static readonly System.Collections.Generic.Dictionary<FieldInfo, object> Initial = new System.Collections.Generic.Dictionary<FieldInfo, object>();

    static void Clear(Type _t)
    {
        foreach (FieldInfo f in _t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            if (f.IsLiteral || f.IsInitOnly)
                continue;
            object first;
            if (!Initial.TryGetValue(f, out first))
                Initial[f] = first = f.GetValue(null);
            // A collection made by an initializer starts empty again; other values are put back.
            if (first != null && !(first is string) && !f.FieldType.IsValueType && !(first is Array) && first.GetType().GetConstructor(Type.EmptyTypes) != null)
                first = Activator.CreateInstance(first.GetType());
            f.SetValue(null, first);
        }
    }
}
