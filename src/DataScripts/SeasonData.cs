/*
 * Two enums, for how a level ends and for what the player picks next.
 */
namespace DataScripts.User_Season_Data
{
    public enum UserActionOnFinish
    {
        NextLevel,
        TryAgain,
        Exit,
        CompleteSeason
    }

    public enum GameFinishState
    {
        LevelCompleted,
        Failed,
        SeasonCompleted
    }
}
