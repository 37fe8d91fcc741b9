/*
 * Draws the season progress bar as a row of segments. One empty segment per stage sits under
 * emptyBarParent, and one filled segment per completed stage sits under filledBarParent.
 * Horizontal layout groups on both parents place them, using the width and spacing computed in
 * SetStageCountInSeason. SeasonManager events drive updates: a completed stage animates a new
 * filled segment, while game load and a completed season rebuild from SeasonManager's stage
 * counts. ClearAllBars is the shared reset every rebuild goes through. FillAnimRunning lets other
 * UI wait for the animation to finish.
 */
using System;
using System.Collections.Generic;
using DataScripts.User_Season_Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameUI
{
    public class ProgressBarScript : MonoBehaviour
    {
        private int _stageCountInSeason;

        private int _completedLevelCount;
        

        /// <summary>
        /// The fill animation lasts 1 / barFillSpeed seconds, so the allowed range gives between
        /// about 0.33 and 2 seconds.
        /// </summary>
        [Range(0.5f, 3)]
        public float barFillSpeed= 1f;
        
        //privates
        private readonly List<RectTransform> _activeBars = new List<RectTransform>();
        private readonly List<RectTransform> _activeEmptyBars = new List<RectTransform>();
        
        public RectTransform emptyBarParent;
        public RectTransform filledBarParent;

        public Image progressBarBg;

        public Sprite progressBarPartSprite;

        private HorizontalLayoutGroup _filledProgressBarLayout;
        private HorizontalLayoutGroup _emptyProgressBarLayout;

        public TextMeshProUGUI currentLevelText;
        public TextMeshProUGUI nextLevelText;

        /// <summary>
        /// Set while the newest segment is filling and cleared when it ends or when the bars are
        /// rebuilt.
        /// </summary>
        public bool FillAnimRunning { get; private set; }

        public Action onFillAnimCompleted;
        
        /// <summary>
        /// _totalBarWidth is read from the background in Start, so the segment sizes computed in
        /// SetStageCountInSeason depend on Start having run first.
        /// </summary>
        private float _totalBarWidth;
        private float _barWidth;
        private float _gapBetweenBars;

        private bool _checkForStageAndSeasonAfterAnim;

        /// <summary>
        /// Holds the segment that is currently animating, so an older animation can tell it is no
        /// longer current and stop touching its bar.
        /// </summary>
        private Image _fillingBar;

        public AnimationCurve fillBarAnimationCurve;
        
        private void Awake()
        {
            // Layout groups are cached in Awake so they exist before the Start-time subscriptions
            // can fire any handler that sets padding.
            _filledProgressBarLayout = filledBarParent.GetComponent<HorizontalLayoutGroup>();
            _emptyProgressBarLayout = emptyBarParent.GetComponent<HorizontalLayoutGroup>();
        }
        
        void Start()
        {
            _totalBarWidth = progressBarBg.rectTransform.sizeDelta.x;
            GameManager.OnGameInitialized += OnGameLoaded;
            
            SeasonManager.Instance.OnSeasonCompleted += OnSeasonCompleted;
            SeasonManager.Instance.OnSeasonFailed += OnSeasonFailed;
            SeasonManager.Instance.OnStageCompleted += OnStageCompleted;

        }

        void OnGameLoaded()
        {
            // The stage count is set before the completed count, so that segments are created with
            // the new width.
            SetStageCountInSeason(SeasonManager.StageCountInCurrentSeason);
            SetCompletedLevelCount(SeasonManager.CurrentStage);
                    
            UpdateSeasonTexts();
        }

        private void OnDestroy()
        {
            GameManager.OnGameInitialized -= OnGameLoaded;

            SeasonManager.Instance.OnSeasonCompleted -= OnSeasonCompleted;
            SeasonManager.Instance.OnSeasonFailed -= OnSeasonFailed;
            SeasonManager.Instance.OnStageCompleted -= OnStageCompleted;
        }

        void OnSeasonCompleted(int season)
        {
            SetStageCountInSeason(SeasonManager.StageCountInCurrentSeason);
            SetCompletedLevelCount(SeasonManager.CurrentStage);
                    
            UpdateSeasonTexts();
        }
        void OnStageCompleted(int stage)
        {
            IncreaseCompletedStageCount();

        }
        void OnSeasonFailed(int stage)
        {
            // A failed season clears the filled segments only when the season rewarded flag is on;
            // otherwise the progress stays drawn.
            if(FirebaseController.SeasonRewardedStatus)
                ClearAllBars();
        }

        void SetCompletedLevelCount(int value)
        {
            FillAnimRunning = false;
            _completedLevelCount = value;
            ClearAllBars();
            // Segments created here are fully filled right away, without animation.
            for (int i = 0; i < _completedLevelCount; i++)
            {
                CreateNewBarPart(true).fillAmount = 1;
            }
        }

        public void SetStageCountInSeason(int value)
        {
            // The field starts at 0, so a value of 0 is ignored and never reaches the division
            // below.
            if (value != _stageCountInSeason)
            {
                _stageCountInSeason = value;
                
                //update bar width, padding and spacing so that the bars always fill the total bar width
                _barWidth = (_totalBarWidth / _stageCountInSeason) * (0.75f + 0.025f * _stageCountInSeason );
                _gapBetweenBars = (_totalBarWidth / _stageCountInSeason) * 0.15f;

                // Each slot gets bar + gap = slot × (0.9 + 0.025 × count), which equals the slot
                // exactly at 4 stages. For example, width 600 and 4 stages: slot 150, bar 127.5,
                // gap 22.5, extra 0, left padding int(11.25) = 11. Fewer stages leave positive
                // extra and more stages make it negative, and half of it is added to the left
                // padding.
                var extraPadding = _totalBarWidth  - (_barWidth + _gapBetweenBars) * _stageCountInSeason;
                
                _filledProgressBarLayout.padding = _emptyProgressBarLayout.padding = new RectOffset((int)((_gapBetweenBars + extraPadding) * 0.5f), 0, 0, 0);
                _filledProgressBarLayout.spacing = _emptyProgressBarLayout.spacing = _gapBetweenBars;
                // The filled count is saved before ClearAllBars empties _activeBars, so the same
                // number of full segments can be rebuilt at the new width.
                var i = _activeBars.Count;
                
                ClearAllBars();
                for (int j = 0; j < i; j++)
                {
                    CreateNewBarPart(true).fillAmount = 1;
                }
            }
        }

        
        

        public Vector2 GetCurrentBarPosition()
        {
            if (_activeBars.Count > 0)
            {
                // Segments pivot on their right edge, so their position is the segment's right
                // end; half a gap is added to land between bars. Layout units are scaled by 1/100
                // to match the world-space position.
                return (Vector2)_activeBars[_activeBars.Count - 1].position + Vector2.right * (_gapBetweenBars * 0.5f) / 100;
            }
            else
            {
                // With no filled segment, the point is the background's left edge plus the
                // layout's left padding, which is where the first segment will begin.
                return (Vector2) transform.position + Vector2.right *
                    (-progressBarBg.rectTransform.sizeDelta.x * 0.5f + _emptyProgressBarLayout.padding.left) /
                    100;
            }
        }

        
        
        public void IncreaseCompletedStageCount()
        {
            // With a positive current stage, the row is rebuilt with CurrentStage − 1 static
            // segments, so the new animated segment becomes the CurrentStage-th. At stage 0
            // nothing is cleared and one segment is simply added.
            if (SeasonManager.CurrentStage > 0)
            {
                ClearAllBars();
                
                for (int i = 0; i < SeasonManager.CurrentStage -1; i++)
                {
                    CreateNewBarPart(true);
                }

                
            }

            var filledBar = CreateNewBarPart(true);
            filledBar.fillAmount = 0;
            FillAnimRunning = true;
            _fillingBar = filledBar;

            // The curve input is time × speed, which runs from 0 to 1 over the duration; for
            // example, speed 2 gives a 0.5-second run where time 0.25 evaluates the curve at 0.5.
            BasicCoroutineHandler.Instance.UpdateForSeconds(1 / barFillSpeed, time =>
            {
                // A rebuild or a newer fill during the animation leaves the stale bar alone.
                // The completion callback still fires.
                if (!FillAnimRunning || filledBar != _fillingBar)
                    return;

                filledBar.fillAmount = fillBarAnimationCurve.Evaluate(time * barFillSpeed);
            }, () =>
            {
                // Only the current segment's animation clears the flag, so a stale animation
                // finishing late cannot end a newer fill early.
                if (filledBar == _fillingBar)
                    FillAnimRunning = false;
                onFillAnimCompleted?.Invoke();

                if (_checkForStageAndSeasonAfterAnim)
                {
                    CheckForStageAndSeasonData();
                }
            });
        }

        void CheckForStageAndSeasonData()
        {
            // Rebuilds CurrentStage full segments without animation, then clears the request flag
            // so the check runs once per request.
            ClearAllBars();
            for (int i = 0; i < SeasonManager.CurrentStage; i++)
            {
                CreateNewBarPart(true);
            }

            UpdateSeasonTexts();

            _checkForStageAndSeasonAfterAnim = false;
        }

        void ClearAllBars()
        {
            // Clearing the flag here also stops any running fill, because the animation step
            // returns early when the flag is false.
            FillAnimRunning = false;

            foreach (Transform childTransform in filledBarParent.transform)
            {
                Destroy(childTransform.gameObject);
            }
            
            foreach (Transform childTransform in emptyBarParent.transform)
            {
                Destroy(childTransform.gameObject);
            }        
            
            // A fresh row of empty segments is made for every stage on each clear, after the old
            // children are destroyed.
            for (int i = 0; i < _stageCountInSeason; i++)
            {
                CreateNewBarPart(false).fillAmount = 1;
            }
            
            
            _activeBars.Clear();
            _activeEmptyBars.Clear();
            
            UpdateSeasonTexts();
        }

        /// <summary>
        /// The two labels show the current season number and the one after it.
        /// </summary>
        void UpdateSeasonTexts()
        {
            currentLevelText.text = $"{SeasonManager.CurrentSeason}";
            nextLevelText.text = $"{(SeasonManager.CurrentSeason + 1)}";
        }

        Image CreateNewBarPart(bool filledBar)
        {
            // The name's number comes from the filled-segment count, so empty segments made in the
            // same pass share names.
            var rect = new GameObject("ProgressBarPart" + _activeBars.Count, typeof(Image)).GetComponent<RectTransform>();
            rect.SetParent(filledBar ? filledBarParent : emptyBarParent, false);
            // A right-edge pivot is what GetCurrentBarPosition relies on when it reads a segment's
            // position as its right end.
            rect.pivot = new Vector2(1, 0.5f);

            if (filledBar)
                _activeBars.Add(rect);
            else 
                _activeEmptyBars.Add(rect);

            var barImage = rect.GetComponent<Image>();
            barImage.sprite = progressBarPartSprite;

            // SetNativeSize takes the sprite's height, and the width is then replaced with the
            // computed _barWidth.
            barImage.SetNativeSize();
            barImage.rectTransform.sizeDelta = new Vector2(_barWidth, barImage.rectTransform.sizeDelta.y);
            
            barImage.color = filledBar ? new Color32(253, 152, 39, 255) : new Color32(161, 191, 208, 255) ;
            
            // A horizontal fill starting on the left makes fillAmount grow each segment from left
            // to right during the animation.
            barImage.type = Image.Type.Filled;
            barImage.fillMethod = Image.FillMethod.Horizontal;
            barImage.fillOrigin = 0;

            return barImage;
        }

        
    }
}
