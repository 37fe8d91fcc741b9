// Stand-in for the DOTween namespace, which GamePlayManager imports and calls nothing of, and for the
// ad SDK's Android bridge, of which only the SDK's name is read.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}

public class MoPubAndroid
{
    public static string SdkName => GetSdkName();

    public static string GetSdkName()
    {
        return "AdSdkStandIn 1.0+unity";
    }
}
