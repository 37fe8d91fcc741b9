/// <summary>
/// Remote-config values. No remote-config service is reached, so each keeps its default until it is set.
/// </summary>
public static class FirebaseController
{
    public static int AIStartValue = 3;
    public static int MaxAiPower = 10;
    public static int LevelSucceededPoint = 1;
    public static int LevelFailedPoint = 1;
    public static bool FinishLevelWhenLast = true;
    public static bool BonusLevelOn = true;
    public static int BonusLevelGoldPerActor = 10;
    public static int FunStageFrequency = 25;
    public static bool SeasonRewardedStatus = true;
    public static float MathpowerOfAiPower = 1f;
    public static bool UseFormerAiSystem = false;
}
