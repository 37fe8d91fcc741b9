/*
 * Holds one slot on the matchmaking screen, pairing a name label with a character model that can
 * show a player or be reset to blank.
 */
using TMPro;
using UnityEngine;

namespace GameUI
{
    public class SearchingPlayer : MonoBehaviour
    {
        public TextMeshPro playerName;
        
        public ActorControllerBase actor;
        
        public void SetPlayer(string pName)
        {
            playerName.text = pName;
        }

        /// <summary>
        /// Hiding every character's mesh renderer and clearing the label leaves the slot empty
        /// without deactivating its object.
        /// </summary>
        public void ResetPlayer()
        {
            foreach (var characterBase in actor.characters)
            {
                characterBase.meshRenderer.enabled = false;
            }
            playerName.text = "";
        }
    }
}
