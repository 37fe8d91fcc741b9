using System;
using System.Collections.Generic;
using System.Linq;
using DataScripts;
using DataScripts.User_Season_Data;
using UnityEngine;

/// <summary>
/// Scene singleton: ends the loading, holds the levels read from levelData, the gold and the nickname,
/// and carries out what the player picks on the result panel.
/// </summary>
public class GameManager : MonoBehaviour
{
    private const int GoldPerRankAboveLast = 10;

    public static event Action OnGameInitialized;
    public static event Action<int> GoldCountChanged;

    public static GameManager Instance { get; private set; }

    /// <summary>
    /// One level a line: the obstacle stage ids, separated by commas. The line index is the level id.
    /// </summary>
    public TextAsset levelData;

    [NonSerialized] public List<Level> allLevels = new List<Level>();

    [SerializeField] private bool developmentMode;

    public int GoldCount
    {
        get { return PlayerPrefs.GetInt("GoldCount", 0); }
        set
        {
            PlayerPrefs.SetInt("GoldCount", value);
            GoldCountChanged?.Invoke(value);
        }
    }

    /// <summary>
    /// An empty name is not stored, so the stored one stays.
    /// </summary>
    public string Nickname
    {
        get { return PlayerPrefs.GetString("Nickname", "Player"); }
        set
        {
            if (!string.IsNullOrEmpty(value))
                PlayerPrefs.SetString("Nickname", value);
        }
    }

    private static int LevelIndex
    {
        get { return PlayerPrefs.GetInt("LevelIndex", 0); }
        set { PlayerPrefs.SetInt("LevelIndex", value); }
    }

    private void Awake()
    {
        Instance = this;
        if (levelData)
        {
            allLevels = levelData.text.Split('\n')
                .Where(line => line.Trim().Length > 0)
                .Select((line, index) => new Level
                {
                    levelId = index,
                    obstacleIds = line.Split(',').Select(int.Parse).ToList()
                })
                .ToList();
        }
    }

    private void OnDestroy()
    {
        // The static events outlive the scene, so the destroyed scene's listeners are dropped with it.
        if (Instance == this)
        {
            Instance = null;
            OnGameInitialized = null;
            GoldCountChanged = null;
        }
    }

    public bool DEVELOPMENT_MODE()
    {
        return developmentMode;
    }

    public void LoadingFinished()
    {
        OnGameInitialized?.Invoke();
        // Gold texts change only through GoldCountChanged, so it is raised once the UI is initialized.
        GoldCountChanged?.Invoke(GoldCount);
    }

    public Level GetCurrentLevelData()
    {
        return allLevels.Count == 0 ? new Level() : allLevels[LevelIndex % allLevels.Count];
    }

    /// <summary>
    /// Gold for each actor finished behind the player, so the last one earns nothing.
    /// </summary>
    public static int GetEarnedGoldCountForRank(int rank, int playerCount)
    {
        return (playerCount - rank) * GoldPerRankAboveLast;
    }

    /// <summary>
    /// Any finish but a failed one moves on to the next level. Exit and CompleteSeason lead back to
    /// the main menu; NextLevel searches again with the same opponents and TryAgain with new ones.
    /// Leaving a failed stage loses the season's progress while SeasonRewardedStatus is on.
    /// </summary>
    public void SetUserActionOnFinish(UserActionOnFinish action)
    {
        if (SeasonManager.Instance.GameFinishState != GameFinishState.Failed)
            LevelIndex++;
        else if (action == UserActionOnFinish.Exit && FirebaseController.SeasonRewardedStatus)
            SeasonManager.CurrentStage = 0;

        GamePlayManager.Instance.InitializeLevel(0, GetCurrentLevelData());

        if (action == UserActionOnFinish.NextLevel || action == UserActionOnFinish.TryAgain)
            GamePlayManager.Instance.StartSearching(action == UserActionOnFinish.NextLevel);
    }
}
