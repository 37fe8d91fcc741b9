using TMPro;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// The bonus level's result: how many characters finished and the gold they earned. Its button
    /// leads back to the main menu.
    /// </summary>
    public class BonusFinishUi : UiPanelBase
    {
        public TextMeshProUGUI completedCountText;
        public TextMeshProUGUI earnedGoldText;
        public Button continueButton;

        public override void Init()
        {
            continueButton.onClick.AddListener(() =>
            {
                GamePlayManager.Instance.InitializeLevel(0, GameManager.Instance.GetCurrentLevelData());
            });
        }

        public void SetupPanel(int completedActorCount)
        {
            completedCountText.text = completedActorCount.ToString();
            earnedGoldText.text = (completedActorCount * FirebaseController.BonusLevelGoldPerActor).ToString();
        }
    }
}
