/*
 * Tests small helpers without a scene: HSV conversion both ways, MonoSingleton's choice of
 * instance, and the ad SDK's reported name.
 */
using UnityEngine;
using Xunit;

public class LibraryTests
{
    private class Singleton : MonoSingleton<Singleton>
    {
        public int initCount;

        public override void Init()
        {
            initCount++;
        }
    }

    /// <summary>
    /// Hue is in degrees, while saturation and value are in 0..1. Pure red, green and blue give
    /// hues 0, 120 and 240 at full S and V, and a grey or black has no hue or saturation.
    /// </summary>
    [Theory]
    [InlineData(1f, 0f, 0f, 0, 1, 1)]
    [InlineData(0f, 1f, 0f, 120, 1, 1)]
    [InlineData(0f, 0f, 1f, 240, 1, 1)]
    [InlineData(0.2f, 0.2f, 0.2f, 0, 0, 0.2)]
    [InlineData(0f, 0f, 0f, 0, 0, 0)]
    public void HsvUtilConvertsBetweenRgbAndHsv(float r, float g, float b, double h, double s, double v)
    {
        var hsv = HSVUtil.ConvertRgbToHsv(new Color(r, g, b));

        Assert.Equal(h, hsv.H, 3);
        Assert.Equal(s, hsv.S, 3);
        Assert.Equal(v, hsv.V, 3);
        // The round trip compares Colors exactly, with alpha 0.5 passed through unchanged.
        Assert.Equal(new Color(r, g, b, 0.5f), HSVUtil.ConvertHsvToRgb(h, s, v, 0.5f));
    }

    [Fact]
    public void AMonoSingletonInitializesTheObjectThatRegistersInAwakeOrTheOneItMakes()
    {
        var first = new GameObject("first").AddComponent<Singleton>();
        var second = new GameObject("second").AddComponent<Singleton>();
        Assert.Same(first, Singleton.instance);

        Object.Destroy(first.gameObject);
        Engine.Step();
        Assert.Same(second, Singleton.instance);
        Object.Destroy(second.gameObject);
        Engine.Step();
        var made = Singleton.instance;

        // second became the instance after first was destroyed, yet Init never ran on it. The
        // object the getter made on its own ran Init once.
        Assert.Equal(new[] { 1, 0, 1 }, new[] { first.initCount, second.initCount, made.initCount });
        Engine.Clear();
    }

    [Fact]
    public void TheAdSdkNameLeavesOutItsUnitySuffix()
    {
        Assert.Equal("AdSdkStandIn 1.0", MoPub.SdkName);
    }
}
