/*
 * Drives the end-of-level panel, where every button reports the player's choice to GameManager as
 * a UserActionOnFinish value. Init wires the buttons once. UpdateFinishUi runs when a level ends:
 * it hides every choice button and the triangle marker, then fills in the gold reward. Once the
 * progress bar's fill animation has stopped, UpdateProcessButton shows the button that fits
 * SeasonManager's finish state. It also moves the triangle under the newest filled bar segment, so
 * the two files depend on ProgressBarScript having updated first.
 */
using DataScripts;
using DataScripts.User_Season_Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class LevelCompletedUi : UiPanelBase
    {
        
        public ProgressBarScript progressBarScript;


        public Button tryAgainButton;
        public Button tryAgainWithVideoButton;
        public Button nextLevelButton;
        public Button exitButton;
        public Button completeSeasonButton;
        public RectTransform triangle;
        public LeaderboardPanel leaderboardPanel;

        public GameObject earnedGoldPanel;
        public TextMeshProUGUI earnedGoldText;

        
        public override void Init()
        {
            // Each listener only records the chosen action; acting on it is left to GameManager.
            // The video variant of try-again records the same TryAgain value as the plain button.
            nextLevelButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.NextLevel);
            });
        
            tryAgainButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.TryAgain);
            });
            
            tryAgainWithVideoButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.TryAgain);
            });
        
            exitButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.Exit);
            });

            completeSeasonButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.CompleteSeason);
            });
            
        }

        

        public void SetNextLeaderBoardItem(int rank, string username, bool isMyPlayer)
        {
        }
        
        /// <summary>
        /// The level argument is not read here; only rank feeds the gold calculation.
        /// </summary>
        public void UpdateFinishUi(Level level, int rank)
        {

            leaderboardPanel.LevelFinished();
            
            // All choice buttons start hidden so none can be pressed before the fill animation
            // ends; UpdateProcessButton later turns exactly the right one back on.
            tryAgainButton.gameObject.SetActive(false);
            tryAgainWithVideoButton.gameObject.SetActive(false);
            completeSeasonButton.gameObject.SetActive(false);
            nextLevelButton.gameObject.SetActive(false);
            triangle.gameObject.SetActive(false);

            // The reward depends on both the finishing rank and how many players are active in the
            // match.
            int earnedGold = GameManager.GetEarnedGoldCountForRank(rank, GamePlayManager.Instance.GetActivePlayerCount());
            
            earnedGoldText.text = earnedGold.ToString();
            // The gold panel appears only for a positive reward outside a bonus level; a zero
            // reward still writes "0" into the hidden text.
            earnedGoldPanel.SetActive(earnedGold > 0 && !FirebaseController.BonusLevelOn);
            
            // The buttons are delayed until the progress bar stops animating, so the triangle
            // reads the final bar position rather than a segment that is still growing.
            BasicCoroutineHandler.Instance.WaitUntil(() => !progressBarScript.FillAnimRunning, UpdateProcessButton);


        }

        private void UpdateProcessButton()
        {
            triangle.gameObject.SetActive(true);
            
            // Listeners are cleared and re-added on every call, so a season-completed override
            // from an earlier finish does not stay attached to the exit button.
            exitButton.onClick.RemoveAllListeners();
            
            exitButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.Exit);
            });
            
            switch (SeasonManager.Instance.GameFinishState)
            {
                case GameFinishState.Failed:
                    // At stage 0, or when the season rewarded flag is off, the plain retry is
                    // shown; a positive stage with the flag on shows the video retry instead.
                    if (SeasonManager.CurrentStage == 0 || !FirebaseController.SeasonRewardedStatus)
                    {
                        tryAgainButton.gameObject.SetActive(true);
                    }
                    else if(SeasonManager.CurrentStage > 0)
                    {
                        tryAgainWithVideoButton.gameObject.SetActive(true);
                    }
                    break;
                case GameFinishState.LevelCompleted:
                    nextLevelButton.gameObject.SetActive(true);
                    break;
                case GameFinishState.SeasonCompleted:
                    completeSeasonButton.gameObject.SetActive(true);
                    // On a completed season, exit is rebound to report CompleteSeason, so both
                    // visible buttons lead to the same action.
                    exitButton.onClick.RemoveAllListeners();
                    
                    exitButton.onClick.AddListener(() =>
                    {
                        GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.CompleteSeason);
                    });
                    break;
                default:
                    break;
            }

            // Only x is replaced, so the triangle keeps its own height and depth and slides
            // sideways to the last filled segment.
            var pos = triangle.position;
            
            pos.x = progressBarScript.GetCurrentBarPosition().x;
            triangle.position = pos;
        }
    }
}
