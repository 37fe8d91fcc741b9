/*
 * Runs the main menu: tap-to-start, the nickname field, the gold counter and the in-menu store. A
 * pointer-down anywhere on the tap area starts either a bonus level or a normal player search.
 * Opening the store hides the main panel through its CanvasGroup, and closing it restores the
 * panel. Each time the menu is shown, CheckForBonusLevel swaps the progress bar for the bonus
 * title when a bonus level is due.
 */
using DataScripts;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameUI
{
    public class MainMenuUi : UiPanelBase
    {

        public GameObject progressBarScript;
        public GameObject bonusLevelTitle;
        
        public EventTrigger tapToStartTrigger;
        public TMP_InputField nickNameInputField;
        public GameObject mainPanel;

        public Button openStoreButton;
        public Button closeStoreButton;

        public TextMeshProUGUI goldText;

        
        public override void Init()
        {
            base.Init();
            
            // PointerDown fires as soon as the screen is touched rather than on release.
            var entry = new EventTrigger.Entry {eventID = EventTriggerType.PointerDown};
            
            entry.callback.AddListener(delegate(BaseEventData data)
            {
                Debug.Log("processing 1");

                // A due bonus level takes priority over matchmaking, and the return stops the
                // search from starting as well.
                if (SeasonManager.Instance.ShouldGoBonusLevel())
                {
                    GamePlayManager.Instance.LoadBonusLevel();
                    return;
                }
                
                Debug.Log("这里");

                GamePlayManager.Instance.StartSearching(false);
            });

            tapToStartTrigger.triggers.Add(entry);
        
            nickNameInputField.text = GameManager.Instance.Nickname;
            nickNameInputField.onEndEdit.AddListener(nickname =>
            {
                GameManager.Instance.Nickname = nickname;
                // After saving, the field is reloaded from GameManager, so it shows whatever value
                // the Nickname property holds once the assignment is done.
                nickNameInputField.text = GameManager.Instance.Nickname;
            });

            // The gold text only changes when GameManager raises this event; nothing here sets an
            // initial value.
            GameManager.GoldCountChanged += goldCount =>
            {
                goldText.text = goldCount.ToString();
            };
        
            StoreManager.Instance.InitializeStore();

            openStoreButton.onClick.AddListener(OpenStore);
            closeStoreButton.onClick.AddListener(CloseStore);
            // The store starts closed and the main panel visible, whatever the store's starting
            // state.
            CloseStore();

            CheckForBonusLevel();
        }

        public override void Show(bool value)
        {
            base.Show(value);
            // The bonus check runs on both hide and show, so the title and progress bar are
            // correct the next time the menu appears.
            CheckForBonusLevel();
        }

        /// <summary>
        /// The bonus title and the progress bar are mutually exclusive: exactly one of them is
        /// active after each call.
        /// </summary>
        public void CheckForBonusLevel()
        {
            if(SeasonManager.Instance.ShouldGoBonusLevel())
            {
                bonusLevelTitle.SetActive(true);
                progressBarScript.SetActive(false);
            }
            else
            {
                bonusLevelTitle.SetActive(false);
                progressBarScript.SetActive(true);
            }
        }
        
        
        
        void OpenStore()
        {
            StoreManager.Instance.Show(true);
            // mainPanel must have a CanvasGroup. Zero alpha with interactable and blocksRaycasts
            // off hides the panel and stops it from taking taps while the store is open.
            var canvasGroup = mainPanel.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
        void CloseStore()
        {
            StoreManager.Instance.Show(false);
            var canvasGroup = mainPanel.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }
    }
}
