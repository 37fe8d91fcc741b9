// Stand-in for UnityEngine.Events, UnityEngine.EventSystems and UGUI (UnityEngine.UI): events, pointer
// handlers and the controls, without drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<in T0>(T0 arg0);

    public delegate void UnityAction<in T0, in T1, in T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        [NonSerialized] private readonly List<TAction> _calls = new List<TAction>();

        protected IEnumerable<TAction> Calls => _calls.ToArray();

        public void AddListener(TAction call) => _calls.Add(call);
        public void RemoveAllListeners() => _calls.Clear();
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (var call in Calls)
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls)
                call(arg0);
        }
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var call in Calls)
                call(arg0, arg1, arg2);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public enum EventTriggerType
    {
        PointerDown
    }

    /// <summary>
    /// Answers pointer-down only in this stub, unlike Unity's EventTrigger, which handles every
    /// event type its entries list.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler
    {
        public List<Entry> triggers = new List<Entry>();

        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            foreach (var entry in triggers.Where(entry => entry.eventID == EventTriggerType.PointerDown).ToList())
                entry.callback.Invoke(eventData);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Filled
        }

        public enum FillMethod
        {
            Horizontal
        }

        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod;
        public int fillOrigin;
        public float fillAmount = 1;

        public void SetNativeSize()
        {
            if (sprite)
                rectTransform.sizeDelta = sprite.size;
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        /// <summary>
        /// Ignores which pointer button was used and any canvas group's interactable flag, unlike
        /// Unity, whose Button answers only the left button and respects enclosing canvas groups.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// Plain fields here, so changing a bound or wholeNumbers does not re-clamp value, unlike
        /// Unity's Slider, whose setters reapply it.
        /// </summary>
        public float minValue;
        public float maxValue = 1;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        [SerializeField] private float _value;

        public float value
        {
            get => _value;
            set
            {
                var newValue = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
                if (newValue == _value)
                    return;
                _value = newValue;
                onValueChanged.Invoke(newValue);
            }
        }
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        [SerializeField] private bool _isOn;

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (value == _isOn)
                    return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class HorizontalLayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public float spacing;

        private void LateUpdate()
        {
            var rect = (RectTransform)transform;
            var left = -rect.sizeDelta.x * rect.pivot.x + padding.left;
            foreach (RectTransform child in transform)
            {
                if (child.gameObject.destroyQueued || !child.gameObject.activeSelf)
                    continue;
                var width = child.sizeDelta.x;
                child.localPosition = new Vector3(left + width * child.pivot.x, child.localPosition.y, 0);
                left += width + spacing;
            }
        }
    }
}
