// Shared by the tests: one engine stand-in, so they run one at a time, each in a new game.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Game : IDisposable
{
    private readonly TextWriter console = Console.Out;
    protected readonly StringWriter Output = new StringWriter();
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>A new process, as far as the game can tell: no objects, no saved state, statics as at start.</summary>
    protected Game()
    {
        Loop.Reset();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        foreach (Type t in typeof(User).Assembly.GetTypes().Concat(new[] { typeof(GooglePlayGames.PlayGamesPlatform) })) {
            if (t.ContainsGenericParameters) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
            }
            t.TypeInitializer?.Invoke(null, null);
        }
        Console.SetOut(Output);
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
