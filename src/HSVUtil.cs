/*
 * Converts colors between RGB and HSV. ConvertRgbToHsv scales a Unity Color to truncated 0–255
 * integers and returns S and V in 0–1 with H in degrees. ConvertHsvToRgb takes H in degrees with S
 * and V in 0–1, builds the color from the hue's 60-degree sector, and returns a Unity Color with
 * the given alpha.
 */
using UnityEngine;
using System;

/// <summary>
/// Converts colors between RGB and HSV
/// </summary>
public static class HSVUtil
{
    public static HsvColor ConvertRgbToHsv(Color color) {
        // Passes red, green and blue in that order, so the second argument binds to the parameter
        // named b and the third to g. For example, Color(0,1,0) arrives as (0,255,0) and yields H
        // 120.
        return ConvertRgbToHsv(
            (int) (color.r * 255),
            (int) (color.g * 255),
            (int) (color.b * 255)
        );
    }
    
    // See: http://en.wikipedia.org/wiki/HSL_and_HSV
    public static HsvColor ConvertRgbToHsv(double r, double b, double g)
    {
        double delta, min;
        double h = 0, s, v;

        min = Math.Min(Math.Min(r, g), b);
        v = Math.Max(Math.Max(r, g), b);
        delta = v - min;

        if (v.Equals(0.0))
            s = 0;
        else
            s = delta / v;

        // Gray input (saturation 0) sets h to 360, so the returned H is 0.
        if (s.Equals(0.0))
            h = 360.0;
        else
        {
            if (r.Equals(v))
                h = (g - b) / delta;
            else if (g.Equals(v))
                h = 2 + (b - r) / delta;
            else if (b.Equals(v))
                h = 4 + (r - g) / delta;

            h *= 60;

            // Pure red gives h = 0, which is lifted to 360, so the returned H is 0.
            if (h <= 0.0)
                h += 360;
        }

        return new HsvColor
        {
            H = 360 - h,
            S = s,
            V = v / 255
        };
    }

    // See: http://en.wikipedia.org/wiki/HSL_and_HSV
    public static Color ConvertHsvToRgb(double h, double s, double v, float alpha)
    {
        double r = 0, g = 0, b = 0;

        if (s.Equals(0))
        {
            r = v;
            g = v;
            b = v;
        }
        else
        {
            int i;
            double f, p, q, t;

            // A hue of exactly 360 wraps to sector 0.
            if (h.Equals(360))
                h = 0;
            else
                h = h / 60;

            // For example, h=90, s=1, v=1 gives h=1.5, i=1 and f=0.5, so p=0 and q=0.5, and case 1
            // returns (0.5, 1, 0).
            i = (int)h;
            f = h - i;

            p = v * (1.0 - s);
            q = v * (1.0 - (s * f));
            t = v * (1.0 - (s * (1.0 - f)));

            switch (i)
            {
                case 0:
                    r = v;
                    g = t;
                    b = p;
                    break;

                case 1:
                    r = q;
                    g = v;
                    b = p;
                    break;

                case 2:
                    r = p;
                    g = v;
                    b = t;
                    break;

                case 3:
                    r = p;
                    g = q;
                    b = v;
                    break;

                case 4:
                    r = t;
                    g = p;
                    b = v;
                    break;

                // Covers sector 5 and any sector index beyond it.
                default:
                    r = v;
                    g = p;
                    b = q;
                    break;
            }
        }

        return new Color((float) r, (float) g, (float) b, alpha);
    }
}
