/*
 * Plays one bonus level through GameTest's Run commands. A saved season of 2 makes the menu offer
 * the bonus, and a tap starts it. Held input then carries the characters to the completion panel,
 * and Continue returns to normal level 2.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BonusTests : GameTest
{
    [Fact]
    public void ABonusLevelRunsFromTheTapToItsFinishPanelAndPaysForEachFinisher()
    {
        PlayerPrefs.SetInt("CurrentSeason", 2);
        Restart();
        var menu = Run("show");
        Assert.Contains("bonusLevelTitle: BONUS", menu);
        Assert.DoesNotContain("progressBarScript", menu);
        var stages = LevelManager.Instance.GetAllStages().Select(stage => stage.stageId).ToArray();
        // Stage ids are 0, then two ids from 200 to 201, then 299; stages[1..3] covers indices 1
        // and 2.
        Assert.Equal(new[] { 0, 299 }, new[] { stages[0], stages[3] });
        Assert.All(stages[1..3], id => Assert.InRange(id, 200, 201));

        Assert.Contains("[bonusLoadingUi]", Run("tap tapToStartTrigger", "show"));
        Assert.False(SeasonManager.Instance.ShouldGoBonusLevel());
        Run("wait 5.1", "hold 2");
        var characters = GamePlayManager.Instance.bonusLevelCharactersController.allActors;
        Assert.All(characters, character =>
            Assert.Equal(GameUI.StoreManager.Instance.ShirtInUse(), character.playerData.skinTexture));
        var bonusCamera = GamePlayManager.Instance.bonusLevelCamera.transform.parent;
        // The bonus camera rig, which is the camera's parent, must be within 10 units of the
        // fourth character's stage.
        Assert.InRange(Vector3.Distance(bonusCamera.position, characters[3].CurrentStage.transform.position), 0, 10);

        var result = "";
        for (var second = 0; second < 20 && !result.Contains("[bonusCompletedUi]"); second++)
            result = Run("hold 1", "show");

        var finished = characters.Count(character => character.IsLevelCompleted);
        Assert.InRange(finished, 1, 3);
        // Gold is 10 per finisher on both the panel and the bank, so 2 finishers read 2 and 20.
        Assert.Contains($"completedCountText: {finished}\n  earnedGoldText: {finished * 10}", result);
        Assert.Equal(finished * 10, GameManager.Instance.GoldCount);
        Assert.Contains(", out", result);
        Assert.Contains("currentLevelText: 2", Run("tap continueButton", "show"));
        Assert.Equal(LevelType.NormalLevel, LevelManager.Instance.CurrentLevel.levelType);
    }
}
