// Stand-in for TextMeshPro: texts and the input field, without drawing.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        /// <summary>
        /// A plain field here; TextMeshPro's property setter also marks the text for redraw.
        /// </summary>
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        private string _text = "";

        public string text
        {
            get => _text;
            set
            {
                if (value == _text)
                    return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
