/*
 * Works the settings panel through Run's tap and set commands and checks the effect on races,
 * level building, AI tuning and theme colours.
 */
using System.Linq;
using AI;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
    [Fact]
    public void SpeedStageAndOpponentSlidersTuneTheNextRace()
    {
        Run("tap openSettingsPanel", "set globalSpeedMultiplier 2", "set stageSlider 2", "set opponentCountSlider 3",
            "tap closeSettingsPanel", "tap tapToStartTrigger", "wait 6.5");

        // Three opponents plus the player make 4 actors, all placed on stage 2. With speed
        // multiplier 2, the player covers 2 units in 0.2 s of holding.
        Assert.Equal(4, GamePlayManager.Instance.GetActivePlayerCount());
        Assert.All(GamePlayManager.Instance.GetActiveActors(),
            actor => Assert.Equal(LevelManager.Instance.GetStage(2), actor.CurrentStage));
        Run("hold 0.2");
        Assert.Equal(2, PlayerController.Instance.DistanceOnStage, 3);
    }

    [Fact]
    public void ACustomLevelIsBuiltFromTypedStageIdsAndATypoBuildsNothing()
    {
        Run("tap openSettingsPanel", "set levelDataInputField 3, 7,12", "tap createLevelButton");
        // "3, 7,12" is read with or without spaces, and the built level wraps the typed ids in 0
        // and 99. The later "x" leaves the panel open and the old level in place.
        Assert.Equal(new[] { 0, 3, 7, 12, 99 }, StageIds);

        var menu = Run("tap openSettingsPanel", "set levelDataInputField x", "tap createLevelButton", "wait 1", "show");

        Assert.Contains("[settingsPanel]", menu);
        Assert.Equal(new[] { 0, 3, 7, 12, 99 }, StageIds);
    }

    [Fact]
    public void TheLevelChosenFromTheDataFileIsBuiltOnCloseWhenCustomLevelsAreUsed()
    {
        var settings = Run("tap openSettingsPanel", "tap nextButton", "tap nextButton", "tap prevButton", "show");
        Assert.Contains("levelText: Level 2", settings);

        Run("set useCustomLevelToggle on", "tap closeSettings2Panel");

        // The panel shows Level 2 for the entry with levelId 1, and its stages keep the entry's
        // order 7, 3, 12.
        Assert.Equal(1, LevelManager.Instance.CurrentLevel.levelId);
        Assert.Equal(new[] { 0, 7, 3, 12, 99 }, StageIds);
    }

    [Fact]
    public void TheAiControlsSetAiPowerAndTheBotsMistakeRate()
    {
        Run("tap openSettingsPanel", "set aiSlider 5", "set defaultAiMistakeRate 1", "set minAiMistakeRate 0.01",
            "set mathPowerofAIpower 2");
        Assert.Equal(5, GamePlayManager.AiPower);
        // 1 / 5² = 0.04 under the power rule, and the former rule gives 1 − 0.99 × 5 / 10 = 0.505.
        Assert.Equal(1 / 25f, AIController.MistakeRate, 4);

        Run("set isFormerAi on");
        Assert.Equal(0.505f, AIController.MistakeRate, 4);

        var settings = Run("tap closeSettingsPanel", "tap openSettingsPanel", "show");
        Assert.Contains("aiInfo: Current AI Level: 5", settings);
        Assert.Contains("defaultAiMistakeRate: \"1\"", settings);
        Assert.Contains("isFormerAi: on", settings);
    }

    [Fact]
    public void PickingATargetLoadsItsColourAndAPickedColourSetsIt()
    {
        var sky = ThemeManager.Instance.skyBoxMaterial;
        sky.SetColor("_EquatorColor", new Color(1, 0.5f, 0));

        // A green channel of 0.5 shows as 7F, so the hex text drops the fraction of 127.5. A
        // picked colour changes only the sky's equator, leaving the water's deep colour black.
        Assert.Contains("colorPicker: #FF7F00", Run("tap openSettingsPanel", "set skyBoxMid on", "show"));

        Run("set colorPicker #336699");
        Assert.Equal(new Color32(0x33, 0x66, 0x99, 255), (Color32)sky.GetColor("_EquatorColor"));
        Assert.Equal(Color.black, ThemeManager.Instance.waterMaterial.GetColor("_DeepColor"));
    }
}
