using System;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// Shown while the bonus level loads: its bar fills for 2 seconds, then onBonusLevelLoaded is raised.
    /// </summary>
    public class BonusLoadingUi : UiPanelBase
    {
        private const float LoadingSeconds = 2;

        public Image loadingBar;

        public Action onBonusLevelLoaded;

        public override void Show(bool value)
        {
            base.Show(value);
            if (value)
            {
                BasicCoroutineHandler.Instance.UpdateForSeconds(LoadingSeconds,
                    time => loadingBar.fillAmount = time / LoadingSeconds,
                    () => onBonusLevelLoaded?.Invoke());
            }
        }
    }
}
