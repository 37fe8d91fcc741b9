/*
 * Plays season stages through GameTest's Run commands, with Race choosing a win or a loss. It
 * checks what each result panel offers and where each button leads: the next level, a retry, an
 * exit that may reset the season, and the season's completion kept over a restart.
 */
using DataScripts.User_Season_Data;
using GameUI;
using Xunit;

public class SeasonTests : GameTest
{
    /// <summary>
    /// Runs the search, the countdown and the race, with slow bots and the screen held to win, or with
    /// fast bots and the screen left alone to lose; returns the screen as the result comes out.
    /// </summary>
    private static string Race(bool win)
    {
        Run("wait 5.5");
        foreach (var bot in Bots)
            bot.speed = win ? 1 : 6;
        RaceUntilResult(win);
        return Run("show");
    }

    [Fact]
    public void AWonStageFillsItsBarThenLeadsToTheNextLevelWithTheSameOpponents()
    {
        Run("tap tapToStartTrigger");
        // The next-level button is absent right at the result and appears 1.1 s later, with the
        // bar at 1 of 2 stages.
        Assert.DoesNotContain("nextLevelButton", Race(true));
        Assert.Equal(GameFinishState.LevelCompleted, SeasonManager.Instance.GameFinishState);

        var result = Run("wait 1.1", "show");

        Assert.Contains("progressBarScript: 1 of 2 stages", result);
        Assert.Contains("nextLevelButton (button)", result);
        var completedUi = UiManager.Instance.levelCompletedUi;
        var filledBar = completedUi.progressBarScript.filledBarParent.GetChild(0);
        // The marker triangle must sit 0.1 to 0.3 units right of the bar's first filled segment.
        Assert.InRange(completedUi.triangle.position.x - filledBar.position.x, 0.1f, 0.3f);

        var opponent = GamePlayManager.Instance.GetFinishedPlayers()[1].playerData.name;
        var search = Run("tap nextLevelButton", "wait 1", "show");
        Assert.Contains("playerName: " + opponent, search);
        // The second finisher comes back as the opponent, and only two players race the next
        // level, whose id is 1.
        Assert.Equal(2, GamePlayManager.Instance.GetActivePlayerCount());
        Assert.Equal(1, LevelManager.Instance.CurrentLevel.levelId);
    }

    [Fact]
    public void AFailedFirstStageOffersARetryOfTheSameStage()
    {
        Run("tap tapToStartTrigger");
        var level = LevelManager.Instance.CurrentLevel.levelId;

        var result = Race(false);

        Assert.Equal(GameFinishState.Failed, SeasonManager.Instance.GameFinishState);
        Assert.Contains("tryAgainButton (button)", result);
        // On the first stage a loss offers only the free retry, which reruns the same level with
        // all three players.
        Assert.DoesNotContain("tryAgainWithVideoButton", result);
        Assert.Contains("[searchingUi]", Run("tap tryAgainButton", "wait 1", "show"));
        Assert.Equal(3, GamePlayManager.Instance.GetActivePlayerCount());
        Assert.Equal(level, LevelManager.Instance.CurrentLevel.levelId);
    }

    [Theory]
    [InlineData(true, "tryAgainWithVideoButton", 0, "0 of 2")]
    [InlineData(false, "tryAgainButton", 1, "1 of 2")]
    public void LeavingAFailedStageLosesTheSeasonsProgressWhenRetriesAreRewarded(bool seasonRewarded,
        string retryButton, int stageAfterExit, string barAfterExit)
    {
        // When retries are rewarded, a loss on the second stage offers the video retry, and
        // exiting resets the season to stage 0. Otherwise the free retry is shown and stage 1 is
        // kept.
        FirebaseController.SeasonRewardedStatus = seasonRewarded;
        Run("tap tapToStartTrigger");
        Race(true);
        Run("wait 1.1", "tap nextLevelButton");

        Assert.Contains(retryButton + " (button)", Race(false));

        var menu = Run("tap exitButton", "wait 0.1", "show");
        Assert.Contains("[mainMenuUi]", menu);
        Assert.Equal(stageAfterExit, SeasonManager.CurrentStage);
        Assert.Contains($"progressBarScript: {barAfterExit} stages", menu);
    }

    [Fact]
    public void TheLastStageCompletesTheSeasonWhichIsKeptOverARestart()
    {
        // With the bonus level off, the second win is the season's last stage. After Restart, the
        // menu shows a season of 3 stages at levels 2 and 3.
        FirebaseController.BonusLevelOn = false;
        Run("tap tapToStartTrigger");
        Race(true);
        Run("wait 1.1", "tap nextLevelButton");

        var result = Race(true);

        Assert.Equal(GameFinishState.SeasonCompleted, SeasonManager.Instance.GameFinishState);
        Assert.Contains("completeSeasonButton (button)", result);
        Assert.Contains("[mainMenuUi]", Run("tap completeSeasonButton", "show"));
        Restart();
        Assert.Contains("progressBarScript: 0 of 3 stages\n  currentLevelText: 2\n  nextLevelText: 3", Run("show"));
    }
}
