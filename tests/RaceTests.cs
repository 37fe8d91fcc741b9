/*
 * Drives whole races through GameTest's Run commands and single engine frames. The races cover
 * start to result, the ranking of actors still on the track, the player left last, hammer
 * knockouts, the joined stage path, ladder climbs and the bots' mistake rate. BuildLevel swaps in
 * a level with id 100 built from the given obstacle ids, so a race can cover just the stage it
 * needs.
 */
using System.Collections.Generic;
using System.Linq;
using AI;
using DataScripts;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
    private static void BuildLevel(params int[] obstacleIds)
    {
        GamePlayManager.Instance.InitializeLevel(0, new Level { levelId = 100, obstacleIds = obstacleIds.ToList() });
    }

    [Fact]
    public void ARaceRunsFromTheTapToItsResult()
    {
        // 1.7 s after the tap, the searching screen must list every bot by name, and each bot's
        // skin must be an item the store knows.
        var search = Run("tap tapToStartTrigger", "wait 1.7", "show");
        Assert.Contains("[searchingUi]", search);
        foreach (var bot in Bots)
        {
            Assert.Contains("playerName: " + bot.playerData.name, search);
            Assert.NotNull(GameUI.StoreManager.Instance.GetItemDataFromTexture(bot.playerData.skinTexture));
        }

        var race = Run("wait 3.8", "hold 2", "show");
        Assert.True(GamePlayManager.Instance.isGameStarted);
        Assert.Contains("[gamePlayUi]", race);
        Assert.InRange(LeaderBarManager.Instance.playerSlider.value, 0.1f, 0.5f);

        var rank = RaceUntilResult(true);

        var finished = GamePlayManager.Instance.GetFinishedPlayers();
        Assert.Equal(finished.IndexOf(PlayerController.Instance) + 1, rank);
        // After one race, AiPower is 4 for a win and 2 otherwise, and the end particles play only
        // for ranks 1 and 2.
        Assert.Equal(rank == 1 ? 4 : 2, GamePlayManager.AiPower);
        Assert.Equal(rank < 3, LevelManager.Instance.LevelEndParticle.particleObject.isPlaying);
        Assert.Contains("row1: 1. " + (rank == 1 ? "Player *" : finished[0].playerData.name), Run("show"));
    }

    [Fact]
    public void ActorsStillRacingAreRankedByTheirPathAndRankGoldIsPaidWithoutBonusLevels()
    {
        // With no bonus level and no early finish when last, the result waits for the player. Bot
        // 1 at speed 2 is then ranked ahead of bot 0 at speed 1 by path covered.
        Run("config BonusLevelOn false", "config FinishLevelWhenLast false", "tap tapToStartTrigger", "wait 5.5");
        Bots[0].speed = 1;
        Bots[1].speed = 2;

        Assert.Equal(1, RaceUntilResult(true));
        Assert.Equal(new[] { PlayerController.Instance, Bots[1], Bots[0] }, GamePlayManager.Instance.GetFinishedPlayers());
        Assert.Equal(GameManager.GetEarnedGoldCountForRank(1, 3), GameManager.Instance.GoldCount);
    }

    [Fact]
    public void WhenEveryOtherActorHasFinishedThePlayerIsLastAtOnce()
    {
        Run("tap tapToStartTrigger", "wait 5.5");

        // RaceUntilResult(false) leaves the screen alone, so the player never moves. The player is
        // ranked third once both bots finish and earns no gold.
        Assert.Equal(3, RaceUntilResult(false));
        Assert.All(Bots, bot => Assert.True(bot.IsLevelCompleted));
        Assert.Equal(0, PlayerController.Instance.CompletedPathLength);
        Assert.Equal(0, GameManager.Instance.GoldCount);
    }

    [Fact]
    public void AHammerKnocksOutWhoeverIsInItsReachAndTheyStartTheStageAgain()
    {
        // Starting from stage 1 puts the player straight onto the stage built from obstacle 12,
        // since stage 0 comes first.
        GamePlayManager.StartStageFrom = 1;
        BuildLevel(12);
        Run("tap tapToStartTrigger", "wait 5.5");
        var player = PlayerController.Instance;
        var hammerStage = player.CurrentStage;
        // The player moves in 0.02 s holds to 4.5 units into the stage, then single frames are
        // stepped, at most 150, until the hammer lands.
        while (player.DistanceOnStage < 4.5f)
            Run("hold 0.02");

        for (var frame = 0; frame < 150 && !player.IsKnockedOut; frame++)
            Engine.Step();

        Assert.True(player.IsKnockedOut);
        Assert.Contains("player Player: Obstacle1, ", Run("show"));
        Assert.Contains(hammerStage.GetComponent<HammerEffectScript>().waveSprites, wave => wave.color.a < 1);
        Run("wait 1");
        Assert.False(player.IsKnockedOut);
        Assert.Equal(hammerStage, player.CurrentStage);
        Assert.Equal(0, player.DistanceOnStage);
    }

    [Fact]
    public void TheStagesJoinIntoOnePathRaisedToStartAtTheWater()
    {
        BuildLevel(7, 12, 5);

        var level = LevelManager.Instance;
        var count = level.GetAllStages().Count;
        for (var i = 1; i < count; i++)
        {
            var end = level.GetSplineComputerForStage(i - 1).points.Last();
            // Each spline's last point must meet the next stage's first point to 3 decimals, and
            // the lowest point of all stages must sit at y = 0.
            Assert.Equal(0, Vector3.Distance(end, level.GetSplineComputerForStage(i).points[0]), 3);
        }
        Assert.Equal(0, level.GetAllStages().Min(stage => stage.GetMinYPosition()), 3);
    }

    [Fact]
    public void OnALadderTheActorWaitsUntilItsClimbIsReady()
    {
        BuildLevel(5);
        Run("tap tapToStartTrigger", "wait 5.5");
        var player = PlayerController.Instance;
        while (!player.CurrentStage.ladderStage)
            Run("hold 0.02");
        var ladder = player.SelectedCharacter.animController;
        var distance = player.DistanceOnStage;

        // Readiness comes between 0.4 s and 0.6 s of holding after the ladder stage is reached,
        // and until then the distance does not change.
        Run("hold 0.4");
        Assert.False(ladder.isReady);
        Assert.Equal(distance, player.DistanceOnStage);
        Run("hold 0.2");
        Assert.True(ladder.isReady);
        Assert.True(player.DistanceOnStage > distance);
    }

    [Fact]
    public void TheMistakeRateFollowsAiPowerByEitherRule()
    {
        GamePlayManager.SetAiPower(2);
        AIController.DefaultAiMistakeRate = 0.5f;
        AIController.MinAiMistakeRate = 0.05f;
        FirebaseController.MathpowerOfAiPower = 2;
        // The figures agree with default / AiPower^power: 0.5 / 2² = 0.125. For AiPower 8 that
        // gives about 0.0078, which is below the minimum, so 0.05 is expected.
        Assert.Equal(0.125f, AIController.MistakeRate, 4);
        GamePlayManager.SetAiPower(8);
        Assert.Equal(0.05f, AIController.MistakeRate, 4);
        FirebaseController.UseFormerAiSystem = true;
        // Under the former rule, 0.14 agrees with 0.5 − (0.5 − 0.05) × 8 / 10.
        Assert.Equal(0.14f, AIController.MistakeRate, 4);
    }

    [Theory]
    [InlineData(0f, false)]
    [InlineData(1f, true)]
    public void BotsStopBeforeAHammerAboutToStrikeUnlessTheyMakeAMistake(float mistakeRate, bool knockedOut)
    {
        // With the default and the minimum equal, the rate is that value whatever AiPower is. Two
        // hammer stages and a 2000-frame cap bound the run.
        AIController.DefaultAiMistakeRate = AIController.MinAiMistakeRate = mistakeRate;
        BuildLevel(12, 12);
        Run("tap tapToStartTrigger", "wait 5.5");
        var wasKnockedOut = false;
        for (var frame = 0; frame < 2000 && !Bots.All(bot => bot.IsLevelCompleted); frame++)
        {
            Engine.Step();
            wasKnockedOut |= Bots.Any(bot => bot.IsKnockedOut);
        }

        Assert.Equal(knockedOut, wasKnockedOut);
        if (!knockedOut)
            Assert.All(Bots, bot => Assert.True(bot.IsLevelCompleted));
    }
}
