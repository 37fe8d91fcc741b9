using System;
using System.Linq;
using DataScripts;
using DataScripts.User_Season_Data;
using UnityEngine;

/// <summary>
/// Scene singleton for the season: the last of more than one actor fails the stage, any other rank
/// completes it, and the season's last stage completes the season. Progress is kept in PlayerPrefs.
/// </summary>
public class SeasonManager : MonoBehaviour
{
    public static SeasonManager Instance { get; private set; }

    public event Action<Level, int> OnGameFinishProcessed;
    public event Action<int> OnSeasonCompleted;
    public event Action<int> OnSeasonFailed;
    public event Action<int> OnStageCompleted;

    public GameFinishState GameFinishState { get; private set; }

    public static int CurrentSeason
    {
        get { return PlayerPrefs.GetInt("CurrentSeason", 1); }
        private set { PlayerPrefs.SetInt("CurrentSeason", value); }
    }

    public static int CurrentStage
    {
        get { return PlayerPrefs.GetInt("CurrentStage", 0); }
        set { PlayerPrefs.SetInt("CurrentStage", value); }
    }

    public static int LastPlayedBonusLevelSeason
    {
        get { return PlayerPrefs.GetInt("LastPlayedBonusLevelSeason", 1); }
        set { PlayerPrefs.SetInt("LastPlayedBonusLevelSeason", value); }
    }

    /// <summary>
    /// One stage more than the season's number, but no more than the bots in the scene, since each
    /// stage is raced with one bot fewer.
    /// </summary>
    public static int StageCountInCurrentSeason =>
        Mathf.Min(CurrentSeason + 1, GamePlayManager.Instance.actors.Count(actor => !actor.IsPlayer));

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        GamePlayManager.Instance.onLevelCompleted += OnLevelCompleted;
    }

    /// <summary>
    /// A bonus level is due once a season has been completed since the last one was played.
    /// </summary>
    public bool ShouldGoBonusLevel()
    {
        return FirebaseController.BonusLevelOn && LastPlayedBonusLevelSeason < CurrentSeason;
    }

    private void OnLevelCompleted(Level level, int rank)
    {
        var playerCount = GamePlayManager.Instance.GetActivePlayerCount();
        if (playerCount > 1 && rank == playerCount)
        {
            GameFinishState = GameFinishState.Failed;
            OnSeasonFailed?.Invoke(CurrentStage);
        }
        else if (++CurrentStage >= StageCountInCurrentSeason)
        {
            GameFinishState = GameFinishState.SeasonCompleted;
            CurrentStage = 0;
            OnSeasonCompleted?.Invoke(++CurrentSeason);
        }
        else
        {
            GameFinishState = GameFinishState.LevelCompleted;
            OnStageCompleted?.Invoke(CurrentStage);
        }

        OnGameFinishProcessed?.Invoke(level, rank);
    }
}
