// Shared by the tests: one engine stand-in, so they run one at a time, each in a new game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Game : IDisposable
{
    private readonly TextWriter console = Console.Out;
    protected readonly StringWriter Output = new StringWriter();
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));

    private static readonly Dictionary<FieldInfo, object> initial = new Dictionary<FieldInfo, object>();

    /// <summary>The static fields of the game as a new process starts with them.</summary>
    static Game()
    {
        foreach (Type t in typeof(User).Assembly.GetTypes().Append(typeof(GooglePlayGames.PlayGamesPlatform))) {
            if (t.ContainsGenericParameters) continue;
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                if (!f.IsLiteral && !f.IsInitOnly) initial[f] = Copy(f.GetValue(null));
            }
        }
    }

    /// <summary>A collection is copied; a single instance of a class with a private constructor is made anew.</summary>
    private static object Copy(object value)
    {
        if (value is IEnumerable && !(value is string)) return Activator.CreateInstance(value.GetType(), value);
        if (value != null && value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes) != null) return Activator.CreateInstance(value.GetType(), true);
        return value;
    }

    /// <summary>A new process, as far as the game can tell: no objects, statics as at start, the saved state in DataPath.</summary>
    protected Game()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Restart();
        Console.SetOut(Output);
    }

    /// <summary>Ends the game's process and starts it again on the same saved state.</summary>
    protected static void Restart()
    {
        Loop.Reset();
        foreach (KeyValuePair<FieldInfo, object> f in initial) f.Key.SetValue(null, Copy(f.Value));
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Loop.Reset();
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }

    /// <summary>A new object under the parent, as a scene would hold it.</summary>
    protected static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }
}
