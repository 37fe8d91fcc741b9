using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AI;
using DataScripts;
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

    /// <summary>
    /// The ids of the level's stages as built, leaving out a fun stage that may have been put in.
    /// </summary>
    protected static int[] StageIds => LevelManager.Instance.GetAllStages().Where(stage => stage.name != "FunStage")
        .Select(stage => stage.stageId).ToArray();

    protected static ActorControllerBase[] Bots =>
        GamePlayManager.Instance.GetActiveActors().Where(actor => !actor.IsPlayer).ToArray();

    /// <summary>
    /// Runs frames, the screen held or not, until a race's result is out or the time is up; returns
    /// the player's rank.
    /// </summary>
    protected static int? RaceUntilResult(bool hold, float seconds = 40)
    {
        int? result = null;
        Action<Level, int> onLevelCompleted = (level, rank) => result = rank;
        GamePlayManager.Instance.onLevelCompleted += onLevelCompleted;
        Input.ScreenHeld = hold;
        for (var frame = 0; frame < seconds / Engine.FrameTime && result is null; frame++)
            Engine.Step();
        Input.ScreenHeld = false;
        GamePlayManager.Instance.onLevelCompleted -= onLevelCompleted;
        return result;
    }

    protected static string Run(params string[] commands)
    {
        var output = new StringWriter();
        foreach (var command in commands)
            Commands.Run(command, output);
        return output.ToString();
    }
}
