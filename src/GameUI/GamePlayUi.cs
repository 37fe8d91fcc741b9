using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// The race screen. Each time it opens it counts down from 3, then raises onCountDownCompleted.
    /// </summary>
    public class GamePlayUi : UiPanelBase
    {
        public TextMeshProUGUI countDownText;

        public Action onCountDownCompleted;

        public override void Show(bool value)
        {
            base.Show(value);
            if (value)
                StartCoroutine(CountDown());
        }

        private IEnumerator CountDown()
        {
            for (var count = 3; count > 0; count--)
            {
                countDownText.text = count.ToString();
                yield return new WaitForSeconds(1);
            }
            countDownText.text = "";
            onCountDownCompleted?.Invoke();
        }
    }
}
