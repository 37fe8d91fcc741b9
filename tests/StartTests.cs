/*
 * Checks the first launch from a freshly built scene and what a restart keeps: the loading screen,
 * then the main menu with the first level from levels.txt, the nickname and the gold.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void LoadingLeadsToTheMainMenuWithTheDataFilesFirstLevel()
    {
        Engine.Clear();
        Scene.Build();
        Assert.Contains("loadingText: 加载中", Run("wait 2.9", "show"));
        Assert.Null(LevelManager.Instance.CurrentLevel);

        var menu = Run("wait 0.5", "show");

        Assert.DoesNotContain("loadingPanel", menu);
        Assert.Contains("[mainMenuUi]\n  goldText: 0\n", menu);
        Assert.Contains("nickNameInputField: \"Player\"", menu);
        Assert.Contains("progressBarScript: 0 of 2 stages\n  currentLevelText: 1\n  nextLevelText: 2", menu);
        var firstLine = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "levels.txt")).First();
        // The expected ids wrap the file's first line in 0 and 99, matching the level the menu
        // shows.
        var expected = new[] { 0 }.Concat(firstLine.Split(',').Select(int.Parse)).Append(99);
        Assert.Equal(expected, StageIds);
    }

    [Fact]
    public void NicknameAndGoldAreKeptOverARestartAndAnEmptyNameIsNotStored()
    {
        Run("set nickNameInputField Ann");
        GameManager.Instance.GoldCount = 120;

        Restart();

        // Setting the field to nothing must not replace the stored "Ann".
        var menu = Run("set nickNameInputField", "show");
        Assert.Contains("nickNameInputField: \"Ann\"", menu);
        Assert.Contains("goldText: 120", menu);
    }
}
