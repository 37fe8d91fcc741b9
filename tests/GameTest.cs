using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene with no saved data and runs it to the main menu. The settings that the
/// game keeps in statics are put back after each test.
/// </summary>
public abstract class GameTest : IDisposable
{
    private static readonly FieldInfo[] Settings = new[] { typeof(FirebaseController), typeof(GamePlayManager), typeof(AIController) }
        .SelectMany(type => type.GetFields(BindingFlags.Public | BindingFlags.Static))
        .Where(field => !field.IsLiteral && !field.IsInitOnly)
        .ToArray();

    private readonly object[] _settings = Settings.Select(field => field.GetValue(null)).ToArray();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
        UnityEngine.Random.InitState(1);
        Scene.Build();
        Engine.Run(3.5f);
    }

    protected static void Restart()
    {
        Engine.Clear();
        Scene.Build();
        Engine.Run(3.5f);
    }

    public void Dispose()
    {
        Engine.Clear();
        for (var i = 0; i < Settings.Length; i++)
            Settings[i].SetValue(null, _settings[i]);
    }

    protected static string Run(params string[] commands)
    {
        var output = new StringWriter();
        foreach (var command in commands)
            Commands.Run(command, output);
        return output.ToString();
    }
}
