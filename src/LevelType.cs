/// <summary>
/// Level kinds; Commands.Show lists the bonus actors when the current level is BonusLevel.
/// </summary>
public enum LevelType
{
    NormalLevel,
    BonusLevel,
    TestLevel
}
