/*
 * Exposes the SDK name without its "+unity" suffix, computed once and cached.
 */
using UnityEngine;

public class MoPub : MoPubAndroid
{
    private static string _sdkName;
    
    public new static string SdkName
    {
        get { return _sdkName ?? (_sdkName = MoPubAndroid.GetSdkName().Replace("+unity", "")); }
    }
}
