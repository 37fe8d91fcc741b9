using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Keeps a colour as hue, saturation and value: a colour set is turned into HSV and reported through
/// onHSVChanged, and is read back as RGB; each colour set is reported through onValueChanged.
/// </summary>
public class ColorPicker : MonoBehaviour
{
    public UnityEvent<Color> onValueChanged = new UnityEvent<Color>();
    public HSVChangedEvent onHSVChanged = new HSVChangedEvent();

    private HsvColor _hsv;
    private float _alpha = 1;

    public Color CurrentColor
    {
        get { return HSVUtil.ConvertHsvToRgb(_hsv.H, _hsv.S, _hsv.V, _alpha); }
        set
        {
            _hsv = HSVUtil.ConvertRgbToHsv(value);
            _alpha = value.a;
            onHSVChanged.Invoke((float)_hsv.H, (float)_hsv.S, (float)_hsv.V);
            onValueChanged.Invoke(CurrentColor);
        }
    }
}
