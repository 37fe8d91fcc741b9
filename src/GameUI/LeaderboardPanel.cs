using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// The finish order on the result panel, one row an actor; the player's row is marked with "*".
    /// </summary>
    public class LeaderboardPanel : MonoBehaviour
    {
        public List<TextMeshProUGUI> rows;

        public void LevelFinished()
        {
            var finishedPlayers = GamePlayManager.Instance.GetFinishedPlayers();
            for (var i = 0; i < rows.Count; i++)
            {
                rows[i].gameObject.SetActive(i < finishedPlayers.Count);
                if (i >= finishedPlayers.Count)
                    continue;
                var actor = finishedPlayers[i];
                rows[i].text = actor.IsPlayer
                    ? $"{i + 1}. {GameManager.Instance.Nickname} *"
                    : $"{i + 1}. {actor.playerData.name}";
            }
        }
    }
}
