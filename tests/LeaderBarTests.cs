/*
 * Checks LeaderBarManager on its own, outside GameTest. Three sliders and face images are built by
 * hand, the bar is set up for two players, and then it is fed progress values outside 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderBarTests
{
    [Fact]
    public void HidesTheThirdSliderForTwoPlayersAndClampsProgress()
    {
        var leaderBar = new GameObject("leaderBar").AddComponent<LeaderBarManager>();
        Slider NewSlider()
        {
            var slider = new GameObject("slider", typeof(Slider)).GetComponent<Slider>();
            // The sliders allow -5 to 5, so the 1 and 0 expected below come from the bar clamping
            // progress to 0..1, not from the slider.
            slider.minValue = -5;
            slider.maxValue = 5;
            return slider;
        }
        leaderBar.playerSlider = NewSlider();
        leaderBar.aiSlider1 = NewSlider();
        leaderBar.aiSlider2 = NewSlider();
        leaderBar.playerFaceImage = new GameObject("face", typeof(Image)).GetComponent<Image>();
        leaderBar.aiFaceImage1 = new GameObject("face", typeof(Image)).GetComponent<Image>();
        leaderBar.aiFaceImage2 = new GameObject("face", typeof(Image)).GetComponent<Image>();

        leaderBar.SetSlidersForStart(false, Color.black, Color.white, Color.white);
        leaderBar.UpdatePlayersProgres(1.5f, -0.5f, 0.25f);

        Assert.False(leaderBar.aiSlider2.gameObject.activeSelf);
        Assert.Equal(Color.black, leaderBar.playerFaceImage.color);
        Assert.Equal(new[] { 1f, 0f, 0.25f },
            new[] { leaderBar.playerSlider.value, leaderBar.aiSlider1.value, leaderBar.aiSlider2.value });
        // Needed because this class does not derive from GameTest, and every GameObject made here
        // joined the engine's shared roots.
        Engine.Clear();
    }
}
