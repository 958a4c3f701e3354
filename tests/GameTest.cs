using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh launch of the game on the stand-in engine: its own data folder (PlayerPrefs
/// and the save file), the game's static state as a new process has it, and the scenes driven
/// through the same builders and input as the host.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    static GameTest()
    {
        SceneRegistry.RegisterAll();
        Engine.Echo = null;
    }

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataDir);
        Engine.Reset();
        foreach (Type t in typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral))
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            t.TypeInitializer?.Invoke(null, null);
        }
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
    }

    /// <summary>Loads a scene as the start does and lets its first frames run.</summary>
    protected static void Load(string scene, float seconds = 0.2f)
    {
        Engine.LoadScene(scene);
        Engine.RunFor(seconds);
    }

    protected static void Wait(float seconds) => Engine.RunFor(seconds);

    protected static void Click(string name, float thenWait = 0.5f)
    {
        Assert.True(Engine.Click(name), "no active button " + name + "\n" + Screen);
        Wait(thenWait);
    }

    protected static void Tap(string name, float thenWait = 0.3f)
    {
        Assert.True(Engine.TapObject(name), "no active object " + name + "\n" + Screen);
        Wait(thenWait);
    }

    protected static void Tap(float x, float y, float thenWait = 0.3f)
    {
        Engine.TapWorld(new Vector2(x, y));
        Wait(thenWait);
    }

    protected static string Screen => ScreenText.Describe();

    /// <summary>The text shown on the active object with this name (null when none shows).</summary>
    protected static string TextOf(string name) => Engine.Find(name)?.GetComponent<UnityEngine.UI.Text>()?.text;

    protected static bool Shown(string name) => Engine.Find(name) != null;

    protected static bool Logged(string line) => Engine.Log.Any(l => l.Contains(line));
}
