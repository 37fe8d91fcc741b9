/// <summary>
/// A colour as hue in degrees, and saturation and value from 0 to 1.
/// </summary>
public struct HsvColor
{
    public double H;
    public double S;
    public double V;
}
