/*
 * Runs the matchmaking screen: it lines the player slots up centred on the platform and then fills
 * them one by one. The first slot shows the local player; each other slot is revealed after a
 * random 0.5–0.8 second wait, while the loading bar grows toward that slot's share of the full
 * width. When all active actors have been shown, the callback stored by StartSearching runs.
 * StartSearching must therefore be called before the reveal finishes, or the completion is missed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using ToolScripts.Extentions;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class SearchingUi : UiPanelBase
    {
        public TextMeshProUGUI searchingText;
        public TextMeshProUGUI tipText;

        public Image loadingBar;

        Vector2 _loadingBarSizeDelta;

        public GameObject searchPlatform;

        public float spaceBetweenCharacters = 0.8f;

        public List<SearchingPlayer> players;
        public List<GameObject> playerPlatforms;

        private List<string> _tips;

        System.Action _searchCompletedAction;
        
        public override void Init()
        {
            base.Init();
            _tips = new List<string>()
            {
                "摁住屏幕保持移动",
                "最后一名将被淘汰"
            };

            var rectTransform = loadingBar.rectTransform;
            // The designed bar width is saved in _loadingBarSizeDelta before the bar is collapsed
            // to zero width; every later fill is measured against that saved width.
            rectTransform.sizeDelta = new Vector2(0, (_loadingBarSizeDelta = rectTransform.sizeDelta).y);
        }

        public override void Show(bool value)
        {
            base.Show(value);
            
            
            // The 3D search platform follows the panel's visibility, and the water object is
            // toggled the opposite way below.
            searchPlatform.SetActive(value);


            if (value)
            {
                loadingBar.rectTransform.sizeDelta = new Vector2(0, _loadingBarSizeDelta.y);
                // Slots are positioned before the coroutine starts, so they appear already centred
                // when revealed.
                SetActivePlayerPositions();
                StartCoroutine(SearchPlayers());

                // A random tip is picked from the two entries set in Init on each show.
                tipText.text = _tips.RandomItem();
            }

            GamePlayManager.Instance.waterGameObject.SetActive(!value);
        }

        public void StartSearching(System.Action onSearchCompleted)
        {
             _searchCompletedAction = onSearchCompleted;
        }

        IEnumerator SearchPlayers()
        {
            // Index 0 of the active actors is taken to be the local player, so the reveal loop
            // starts at 1.
            var allActiveActors = GamePlayManager.Instance.GetActiveActors();

            searchingText.text = "正在搜索其他玩家";

            players[0].SetPlayer(GameManager.Instance.Nickname);
            players[0].actor.SetCharacterType(PlayerController.Instance.SelectedCharacter.characterId);
            players[0].actor.SetVisible(true);

            for (int i = 0; i < playerPlatforms.Count; i++)
            {
                // Only as many platforms are shown as there are active actors; the rest are
                // hidden.
                playerPlatforms[i].gameObject.SetActive(i < allActiveActors.Count);
            }

            for (int i = 1; i < players.Count; i++)
            {
                players[i].gameObject.SetActive(false);
            }
            
            for (int i = 1; i < allActiveActors.Count; i++)
            {
                var randomWait = Random.Range(0.5f, 0.8f);
                var currentSize = loadingBar.rectTransform.sizeDelta;
                
                // Target width is (i + 1) / count of the full width; for example, with 4 actors,
                // steps i = 1, 2, 3 grow the bar to 50%, 75% and 100%.
                var destSize = ((i + 1) / (float)allActiveActors.Count) * _loadingBarSizeDelta.x; 
                    
                // The bar animation lasts randomWait, but the reveal below waits for a separately
                // drawn random time, so a bar step may finish before or after its slot appears.
                BasicCoroutineHandler.Instance.UpdateForSeconds(randomWait, f =>
                {
                    var v = Mathf.Lerp(currentSize.x, destSize, f / randomWait);

                    loadingBar.rectTransform.sizeDelta = new Vector2(v, currentSize.y);
                    
                });

                yield return new WaitForSeconds(Random.Range(0.5f, 0.8f));   
                players[i].gameObject.SetActive(true);
                players[i].SetPlayer(allActiveActors[i].playerData.name);
                players[i].actor.SetCharacterType(allActiveActors[i].SelectedCharacter.characterId);
                players[i].actor.SetVisible(true);
                allActiveActors[i].SetVisible(true);
                // One dot is added to the searching text for each player revealed.
                searchingText.text += ".";

            }
            // A final 0.8-second pause follows the last reveal before completion is reported.
            yield return new WaitForSeconds(0.8f);

            _searchCompletedAction?.Invoke();
        }
        
        void SetActivePlayerPositions()
        {
            // activeLength must be at least 1 and no more than players.Count, because both
            // players[i] and players[activeLength − 1] are indexed.
            var activeLength = GamePlayManager.Instance.GetActivePlayerCount();
            
            for (int i = 0; i < activeLength; i++)
            {
                var pos = new Vector3(i * spaceBetweenCharacters,
                    players[i].transform.localPosition.y, players[i].transform.localPosition.z);
                players[i].transform.localPosition = pos;
            }

            var diff = players[activeLength - 1].gameObject.transform.localPosition -
                       players[0].gameObject.transform.localPosition;

            // Half the span between the first and last active slot is subtracted from every slot
            // to centre the row. For example, 3 players at spacing 0.8 sit at x 0, 0.8 and 1.6,
            // shift by 0.8, and end at −0.8, 0 and 0.8.
            diff *= 0.5f;

            foreach (var searchingPlayer in players)
            {
                searchingPlayer.transform.localPosition -= diff;
            }

            for (int i = 0; i < playerPlatforms.Count; i++)
            {
                // Each platform copies the world position of the slot with the same index, so
                // players must have at least as many entries as playerPlatforms.
                playerPlatforms[i].transform.position = players[i].transform.position;  
            }
        }
    }
}
