/*
 * Keeps a single UiManager that shows one panel at a time by fading CanvasGroups and records the
 * last panel for a back action. Awake registers the instance and subscribes to season, gameplay
 * and panel events, each of which calls ShowPanel. ShowPanel shows the panel whose list index
 * equals the enum value and hides all the others.
 */
using UnityEngine;

using System.Collections.Generic;
using DataScripts;

namespace GameUI
{
    public class UiManager : MonoBehaviour
    {
        // -------------------------------------------------
        // FIELDS
        // -------------------------------------------------
        public enum UiPanelType
        {
            MainPanel, SearchPanel, BonusLoading,
            GamePlay, LevelCompleted, BonusCompleted,
            Settings, Previous
        };

        public Camera uiCamera;
        List<UiPanelBase> _uiPanels;

        // Panel references
        public MainMenuUi mainMenuUi;
        public SearchingUi searchingUi;
        public BonusLoadingUi bonusLoadingUi;
        public GamePlayUi gamePlayUi;
        public LevelCompletedUi levelCompletedUi;
        public BonusFinishUi bonusCompletedUi;
        public SettingsPanel settingsPanel;
        public GameObject rateUsPanel;

        // Tracking
        UiPanelType _previousPanelType;
        UiPanelType _currentPanelType;

        // -------------------------------------------------
        // SINGLETON
        // -------------------------------------------------
        public static UiManager Instance { get; private set; }

        void Awake()
        {
            // A second instance destroys itself and returns before any events are wired, so
            // subscriptions happen only once.
            if (Instance) { Destroy(gameObject); return; }
            Instance = this;

            // Populate panel list
            _uiPanels = new List<UiPanelBase>
            {
                mainMenuUi,
                searchingUi,
                bonusLoadingUi,
                gamePlayUi,
                levelCompletedUi,
                bonusCompletedUi,
                settingsPanel
            };

            // Event wiring
            SeasonManager.Instance.OnGameFinishProcessed += OnGameFinished;
            // Needs SeasonManager.Instance and GamePlayManager.Instance assigned before this Awake
            // runs; otherwise these subscriptions throw.
            GamePlayManager.Instance.onSearchingStarted += OnSearchingStarted;
            GamePlayManager.Instance.onLoadBonusLevelCalled += LoadBonusLevel;
            GamePlayManager.Instance.onBonusLevelCompleted += OnBonusLevelFinished;

            // UI-internal events
            gamePlayUi.onCountDownCompleted += () =>
            {
                GamePlayManager.Instance.StartGame();
            };
            bonusLoadingUi.onBonusLevelLoaded += () =>
            {
                ShowPanel(UiPanelType.GamePlay);
            };
        }
        
        void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }


        // -------------------------------------------------
        // START
        // -------------------------------------------------
        void Start()
        {
            ShowPanel(UiPanelType.MainPanel);
            // Every later level initialization sends the UI back to the main menu.
            GamePlayManager.Instance.onLevelInitialized += (level) =>
            {
                ShowPanel(UiPanelType.MainPanel);
            };
        }

        // -------------------------------------------------
        // UI EVENTS
        // -------------------------------------------------
        private void OnSearchingStarted()
        {
            ShowPanel(UiPanelType.SearchPanel);
            // The game panel appears only when the search callback fires, not when searching
            // starts.
            searchingUi.StartSearching(() =>
            {
                ShowPanel(UiPanelType.GamePlay);
            });
        }

        private void LoadBonusLevel()
        {
            ShowPanel(UiPanelType.BonusLoading);
        }

        private void OnGameFinished(Level level, int rank)
        {
            ShowPanel(UiPanelType.LevelCompleted);
            levelCompletedUi.UpdateFinishUi(level, rank);
        }

        private void OnBonusLevelFinished(int completedActor)
        {
            bonusCompletedUi.SetupPanel(completedActor);
            ShowPanel(UiPanelType.BonusCompleted);
        }

        // -------------------------------------------------
        // INITIALIZATION
        // -------------------------------------------------
        public void Initialize()
        {
            // Each panel's Init is called in list order; UiPanelBase.Init does nothing unless a
            // panel overrides it.
            foreach (var panel in _uiPanels)
                panel.Init();
        }

        // -------------------------------------------------
        // UI PANELS
        // -------------------------------------------------
        public void ShowPanel(UiPanelType panelType)
        {
            // Back to previous panel
            if (panelType == UiPanelType.Previous)
            {
                // Jumps to the recorded panel, which records the current one as previous, so two
                // back actions in a row switch between the same two panels: from Settings opened
                // over MainPanel, back shows MainPanel, and back again shows Settings.
                if (_previousPanelType == UiPanelType.Previous)
                    _previousPanelType = UiPanelType.MainPanel;

                ShowPanel(_previousPanelType);
                return;
            }

            // Track panel history
            _previousPanelType = _currentPanelType;
            _currentPanelType = panelType;

            // Enable/disable panels
            for (int i = 0; i < _uiPanels.Count; i++)
                _uiPanels[i].Show(i == (int)panelType);
        }
        
        public void GoToStorePage()
        {
            // Passes a fixed store listing URL to the platform's default handler.
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.linerusher");
        }
    }
}
