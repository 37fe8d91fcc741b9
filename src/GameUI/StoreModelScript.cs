/*
 * Drives the store's preview character by swapping its type, setting the texture on a shared
 * material and feeding Animator parameters to start or end a dance.
 */
using DataScripts;
using UnityEngine;

namespace GameUI
{
    public class StoreModelScript : MonoBehaviour
    {
        
        public Material material;
        public ActorControllerBase character;
       
        /// <summary>
        /// UpdateLayer zeroes layers 0 through 6, so the Animator needs at least this many layers.
        /// </summary>
        const int LayerCount = 7;

        public void SetActiveCharacter(int charId)
        {
            character.SetCharacterType(charId);
            character.SetVisible(true);
        }

        public void StopAnimation()
        {
            var anim = character.SelectedCharacter.Animator;
            if (anim)
            {
                // DanceId -1 together with the Finish trigger ends any dance started by
                // PlayAnimation.
                anim.SetTrigger("Finish");
                anim.SetFloat("DanceId", -1);
            }
        }

        public void SetCharacterTexture(Texture texture)
        {
            // The Material reference itself is changed, so every renderer using this material
            // shows the new texture.
            material.mainTexture = texture;
        }

        public void PlayAnimation(int id)
        {
            var anim = character.SelectedCharacter.Animator;
            if (anim)
            {
                // Only layer 4 stays weighted before the dance id is set, which silences every
                // other layer counted by LayerCount.
                UpdateLayer(anim,4);
                anim.SetFloat("DanceId", id);
            }
        }
        
        private void UpdateLayer(Animator anim, int activeLayerIndex)
        {
            for (int i = 0; i < LayerCount; i++)
            {
                anim.SetLayerWeight(i, 0);
            }
            anim.SetLayerWeight(activeLayerIndex, 1);
            
        }
        
    }
    
}
