/*
 * Hides or shows a panel through its CanvasGroup, leaving the GameObject active; that CanvasGroup
 * must sit on the same GameObject, or Show throws.
 */
using UnityEngine;

namespace GameUI
{
    public class UiPanelBase : MonoBehaviour
    {
        public virtual void Show(bool value)
        {
            var cg = gameObject.GetComponent<CanvasGroup>();
            cg.alpha = (value) ? (1) : (0);
            cg.interactable = value;
            cg.blocksRaycasts = value;
        }

        public virtual void Init()
        {
        
        }
    }
}
