/*
 * Shows a timed loading screen when the scene starts, then tells GameManager loading is done and
 * removes itself. For three seconds it animates trailing dots on the label and fills the bar, sets
 * the static IsLoadingFinished flag, and fades the CanvasGroup out over 0.3 seconds before
 * destroying the object. In development mode it skips the animation and finishes after one frame.
 */
using System.Collections;
using System.Collections.Generic;
using GameUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace GameUI
{
    public class LoadingPanel : MonoBehaviour
    {
        
        public Image bgColor;
        public TextMeshProUGUI loadingText;
        public Image loadingBarImage;
        CanvasGroup _canvasGroup;

        /// <summary>
        /// Static, so other scripts can check it without holding a reference; it is false from the
        /// start of Start until loading completes.
        /// </summary>
        public static bool IsLoadingFinished { get; private set; }


        IEnumerator Start()
        {
            // The panel's object needs a CanvasGroup, because both the opaque start and the
            // fade-out go through it.
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 1;
            IsLoadingFinished = false;
            
            if (GameManager.Instance.DEVELOPMENT_MODE())
            {
                // Waiting for the end of the first frame means LoadingFinished is never called
                // during the same frame the scene starts.
                yield return new WaitForEndOfFrame();
                IsLoadingFinished = true;
                GameManager.Instance.LoadingFinished();
                Destroy(gameObject);
                yield break;
            }
            

            var loadingTextValue = "加载中";

            BasicCoroutineHandler.Instance.UpdateForSeconds(3, time =>
            {
                // The dots cycle every 2 seconds in half-second steps; for example time 2.7 gives
                // 2.7 % 2 = 0.7, which is in the 0.5–1 range, so one dot is shown.
                var suffix = time % 2 < 0.5f ? "" : (time % 2 < 1f ? "."
                    : (time % 2 < 1.5f ? ".." : "..."));
                
                loadingText.text = $"{loadingTextValue}{suffix}";        
                // With a 3-second run, fillAmount goes from 0 to 1; at time 1.5 the bar is half
                // full.
                loadingBarImage.fillAmount = time / 3;   
            });
            // This wait matches the 3-second animation above, so the flag flips when the bar is
            // full.
            yield return new WaitForSeconds(3);
            
            IsLoadingFinished = true;
            GameManager.Instance.LoadingFinished();
            BasicCoroutineHandler.Instance.UpdateForSeconds(0.3f, time =>
            {
                
                // Alpha falls linearly from 1 to 0 over 0.3 seconds (at 0.15 s it is 0.5), and the
                // completion callback destroys the panel once it is invisible.
                _canvasGroup.alpha = 1 - (time / 0.3f);   
            }, () => { Destroy(gameObject); });
            
        }
        
        
        
    }
}
