/*
 * Runs a race level as a scene singleton. When GameManager raises OnGameInitialized, it builds the
 * level through LevelManager and prepares either the normal actors or the bonus-level actors. It
 * then tracks which actors take part and the order in which they finish. InitializeLevel sets
 * _isLevelInitialized and clears isGameStarted, and StartGame sets isGameStarted; Update feeds the
 * leader bar only while both flags are set, and LateUpdate moves the camera once a level is
 * initialized. Actor completion callbacks fill _finishedActors, which LevelCompleted turns into a
 * rank, gold, a saved opponent list for StartSearching and an AiPower change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DataScripts;
using ToolScripts;
using ToolScripts.Extentions;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

/// <summary>
/// handle every systems on gameplay-scene. 
/// </summary>
public class GamePlayManager : MonoBehaviour
{
    public Camera gameCamera;
    public Camera bonusLevelCamera;
    public const float TangentLength = 2f;
    public const float TurnWayLength = 2f;
    public const float StraightWayLength = 3f;
    public const float CircleRadius = 1.5f;

    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public static float GlobalSpeedMultiplier = 1.0f;
    /// <summary>
    /// -1 means no override; any other value replaces the stage index passed to InitializeLevel.
    /// </summary>
    public static int StartStageFrom = -1;
    /// <summary>
    /// -1 means no override; any other value replaces the count requested in SetOpponentCount.
    /// </summary>
    public static int OpponentCount = -1;

    /// <summary>
    /// Racers in the current level, filled by SetOpponentCount in the order of actors, so index 0
    /// is the first included actor and feeds the leader bar's player slider.
    /// </summary>
    private readonly List<ActorControllerBase> _activeActors = new List<ActorControllerBase>();
    /// <summary>
    /// Finishing order, with the winner first; LevelCompleted appends the actors that never
    /// finished, ranked by distance.
    /// </summary>
    private readonly List<ActorControllerBase> _finishedActors = new List<ActorControllerBase>();

    /// <summary>
    /// Filled by LevelCompleted and read in order by StartSearching(true) to reuse the same
    /// opponents.
    /// </summary>
    private readonly List<PlayerData> _opponentsForNextTour = new List<PlayerData>();

    /// <summary>
    /// Every normal-level actor in the scene; SetOpponentCount enables only a subset of them.
    /// </summary>
    public List<ActorControllerBase> actors;
    public BonusLevelCharactersController bonusLevelCharactersController;

    public float lengthOfLevel = 15f;
    public float actorRespawnTime = 1f;

    public StageScript startStage;
    public StageScript finishStage;
    public StageScript bonusFinalStage;

    public float scorePerUnit = 5f;
    public List<StageScript> stages;
    public List<StageScript> bonusStages;
    public List<StageScript> funStages;

    public GameObject waterGameObject;

    public Action<int> onScoreChanged;
    public Action onSearchingStarted;

    public Action onLoadBonusLevelCalled;

    public Action<int> onGameStarted;

    public Action<int> onBonusLevelCompleted;

    public Action<Level> onLevelInitialized;

    public Action<Level, int> onLevelCompleted;

    public Action onGamePlayInitialized;

    private int _score;

    public bool isGameStarted = false;

    private bool _isLevelInitialized = false;

    public int currentLevelForSettingsPanel = 0;

    public bool isUseCustomLevel = false;

    public static GamePlayManager Instance { get; private set; }

    public static int AiPower
    {
        // The read clamps to 1..MaxAiPower, while the write clamps to 0..MaxAiPower, so a stored 0
        // reads back as 1.
        get { return Mathf.Clamp(PlayerPrefs.GetInt("AiPower", FirebaseController.AIStartValue), 1,FirebaseController.MaxAiPower); }
        private set { PlayerPrefs.SetInt("AiPower", Mathf.Clamp(value, 0, FirebaseController.MaxAiPower)); }
    }
    
    public static bool AiStartValueTaken
    {
        get { return PlayerPrefs.GetInt("AiStartValueTaken", 0) == 1; }
        // Stored in PlayerPrefs as the int 1 or 0.
        set { PlayerPrefs.SetInt("AiStartValueTaken", value?1:0); }
    }
    
    private static int LevelSucceededPoint => FirebaseController.LevelSucceededPoint;
    private static int LevelFailedPoint => FirebaseController.LevelFailedPoint;

    public int Score
    {
        get { return _score; }
        set
        {
            _score = value;
            // Fires on every assignment, even when the value does not change.
            this.onScoreChanged?.Invoke(_score);
        }
    }

    public int GetActivePlayerCount()
    {
        return _activeActors.Count;
    }

    /// <summary>
    /// return the list that finished players in order. first is the winner.
    /// </summary>
    public List<ActorControllerBase> GetFinishedPlayers()
    {
        // Returns a copy, so callers cannot reorder or change the internal ranking.
        return new List<ActorControllerBase>(_finishedActors);
    }

    /// <summary>
    /// return all players list that in current scene.
    /// </summary>
    public List<ActorControllerBase> GetActiveActors()
    {
        return new List<ActorControllerBase>(_activeActors);
    }
    
    public static void SetAiPower(int value)
    {
        AiPower = value;
    }

    private void Awake()
    {
        // The first instance wins; any later duplicate destroys its own GameObject.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void OnDestroy()
    {
        // The guard keeps a destroyed duplicate from clearing the live instance.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Start()
    {
        GameManager.OnGameInitialized += Initialize;
    }

    private void Initialize()
    {
        // Only the player actor is shown until StartSearching picks the opponents.
        actors.ForEach(actor => actor.SetVisible(actor.IsPlayer));
        GameUI.UiManager.Instance.Initialize();
        InitializeLevel(0, GameManager.Instance.GetCurrentLevelData());
        this.onGamePlayInitialized?.Invoke();
    }

    public void InitializeLevel(int stageIndex, Level levelData)
    {
        // The custom-level switch discards the passed level in favor of the one picked in the
        // settings panel.
        if (isUseCustomLevel)
        {
            levelData = GameManager.Instance.allLevels[currentLevelForSettingsPanel];
            Debug.Log("custom level data: "+levelData.levelId);
        }
        LevelManager.Instance.CreateLevel(levelData,SeasonManager.Instance.ShouldGoBonusLevel());

        LevelManager.Instance.LevelEndParticle.StopParticle();

        // The override is applied after level creation and before the actors are given their
        // stage.
        if (StartStageFrom != -1)
            stageIndex = StartStageFrom;

        if (bonusLevelCharactersController)
            bonusLevelCharactersController.gameObject.SetActive(SeasonManager.Instance.ShouldGoBonusLevel());

        if (SeasonManager.Instance.ShouldGoBonusLevel()) // is bonus level
        {
            PrepareActorsForBonusLevel();
        }
        else
        {
            PrepareActorsForNormalLevel(stageIndex);
        }

        ObstacleTransparencyCheckPoint.MakeAllObstaclesVisible();

        onLevelInitialized?.Invoke(LevelManager.Instance.CurrentLevel);

        // Update waits for StartGame, but LateUpdate begins driving the camera right away.
        isGameStarted = false;
        _isLevelInitialized = true;
    }

    public void StartGame()
    {
        Debug.Log("processing 2");
        isGameStarted = true;
    }

    private void PrepareActorsForNormalLevel(int stageIndex)
    {
        _finishedActors.Clear();
        foreach (var actorController in actors)
        {
            actorController.SetCurrentStage(stageIndex);
            actorController.IsLevelCompleted = false;

            // Only actors that are already active and enabled are reset here; StartSearching
            // resets the active set later.
            if (actorController.isActiveAndEnabled)
                actorController.ResetActor();

            // Assigning the callback, rather than adding to it, keeps repeated preparation from
            // stacking handlers.
            actorController.onActorCompletedLevel = () =>
            {
                if (!_finishedActors.Contains(actorController))
                {
                    _finishedActors.Add(actorController);
                    // This is an early finish: with 3 active actors, once two opponents finish (2
                    // == 3 - 1), the player is appended in third place and the level ends without
                    // waiting for them.
                    if (FirebaseController.FinishLevelWhenLast &&
                        _finishedActors.Count == _activeActors.Count - 1 &&
                        !PlayerController.Instance.IsLevelCompleted)
                    {
                        _finishedActors.Add(PlayerController.Instance);
                        LevelCompleted();
                    }
                }
            };
        }

        // Leaves only the player active, unless OpponentCount overrides it; StartSearching adds
        // the opponents afterwards.
        SetOpponentCount(0);

        PlayerController.Instance.SetVisible(true);
    }

    private void PrepareActorsForBonusLevel()
    {
        foreach (var c in actors)
        {
            c.gameObject.SetActive(false);
        }   
        foreach (var actorController in bonusLevelCharactersController.allActors)
        {
            actorController.IsLevelCompleted = false;

            // The animation reset and the activation are deferred to the end of the frame.
            BasicCoroutineHandler.Instance.WaitForEndOfFrame(() =>
            {
                actorController.SelectedCharacter.animController.ResetAnim();
                actorController.SetActive(true);
            });

            // Bonus finishes are only recorded; there is no early-finish rule here.
            actorController.onActorCompletedLevel = () =>
            {
                if (!_finishedActors.Contains(actorController))
                {
                    _finishedActors.Add(actorController);
                }
            };
        }
    }

    private void SetOpponentCount(int opponentCount)
    {
        if (OpponentCount != -1)
            opponentCount = OpponentCount;
        _activeActors.Clear();
        int aiCount = 0;

        // Walks actors in order, always keeping the player and taking the first opponentCount
        // non-player actors. Every other actor is deactivated.
        foreach (var actor in actors)
        {
            if (aiCount < opponentCount || actor.IsPlayer)
            {
                _activeActors.Add(actor);
                actor.gameObject.SetActive(true);
                if (actor.IsPlayer == false)
                    aiCount++;
            }
            else
                actor.gameObject.SetActive(false);
        }

        // Assigns lane offsets: 1 racer goes in the center; 2 racers put the player at 1 and the
        // AI at -1; 3 racers put the player at 0, the first AI at -1 and the second at 1. Larger
        // counts keep their existing offsets.
        if (_activeActors.Count == 1)
        {
            _activeActors[0].characters.ForEach(actorBase => { actorBase.PositionOffset = 0; });
        }
        else if (_activeActors.Count == 2)
        {
            _activeActors.ForEach(actor =>
            {
                actor.characters.ForEach(actorBase => { actorBase.PositionOffset = actor.IsPlayer ? 1 : -1; });
            });
        }
        else if (_activeActors.Count == 3)
        {
            var firstBotPlaced = false;
            foreach (var actor in _activeActors)
            {
                if (actor.IsPlayer)
                {
                    actor.characters.ForEach(characterBase => { characterBase.PositionOffset = 0; });
                }
                else
                {
                    if (!firstBotPlaced)
                    {
                        actor.characters.ForEach(characterBase => { characterBase.PositionOffset = -1; });
                        firstBotPlaced = true;
                    }
                    else
                    {
                        actor.characters.ForEach(characterBase => { characterBase.PositionOffset = 1; });
                    }
                }
            }
        }
    }

    /// <summary>
    /// generate new bots and start the game again.
    /// </summary>
    /// <param name="withSamePlayers"></param>
    public void StartSearching(bool withSamePlayers)
    {
        // The opponent count equals the stages left in the season; for example, 5 stages with the
        // current stage at 3 gives 2 opponents.
        SetOpponentCount( SeasonManager.StageCountInCurrentSeason - SeasonManager.CurrentStage);

        var i = 0;
        foreach (var actor in _activeActors)
        {
            actor.ResetActor();

            if (actor is AI.AIController aiController)
            {
                if (withSamePlayers)
                {
                    // Requires _opponentsForNextTour to hold at least as many entries as there are
                    // active AIs, and consumes them in order.
                    var playerData = _opponentsForNextTour[i++];
                    aiController.playerData.name = playerData.name;
                    aiController.SetCharacterType(playerData.characterTypeId);
                    aiController.SetCharacterTexture(playerData.skinTexture);
                    aiController.SetAnimation(playerData.finishAnimationId);
                }
                else
                {
                    aiController.playerData.name = FakeNicknames.GetRandomName();
                    aiController.GenerateRandomCharType();
                    aiController.GenerateRandomSkin();
                    aiController.GenerateRandomAnimation();
                }

                // Opponents stay hidden while the search runs; the player stays visible.
                aiController.SetVisible(false);
            }
            else
                actor.SetVisible(true);
        }

        //LEADERBAR ARRANGING START
        var player2Color =Color.white;
        // Slots with no actor default to white, and the third slider is shown only when more than
        // two actors race.
        if (_activeActors.Count > 1)
        {
            player2Color = _activeActors[1].playerData.skinColor;
        }

        var player3Color = Color.white;
        if (_activeActors.Count > 2)
        {
            player3Color = _activeActors[2].playerData.skinColor;
        }
        LeaderBarManager.Instance.SetSlidersForStart(
            _activeActors.Count>2,
            _activeActors[0].playerData.skinColor, player2Color, player3Color);
        //LEADERBAR ARRANGING FINISH
        this.onSearchingStarted?.Invoke();
    }

    /// <summary>
    /// load bonus level
    /// </summary>
    public void LoadBonusLevel()
    {
        // Records the season so the bonus level is tied to the season in which it was played.
        SeasonManager.LastPlayedBonusLevelSeason = SeasonManager.CurrentSeason;
        this.onLoadBonusLevelCalled?.Invoke();
    }

    public void LevelCompleted()
    {
        Debug.Log("processing 3");
        PlayerController.Instance.IsLevelCompleted = true;


        // Actors that never finished are ranked by distance covered; for example, unfinished A at
        // 40 and B at 25 are appended after the finishers as A, then B.
        var scores = new List<ActorControllerBase>();
        foreach (var actor in _activeActors)
        {
            if (_finishedActors.Contains(actor))
                continue;
            scores.Add(actor);
        }

        scores = scores.OrderByDescending(actor => actor.CompletedPathLength).ToList();

        foreach (var score in scores)
        {
            _finishedActors.Add(score);
        }
        scores.Clear();

        // One-based rank taken from the final finishing order.
        var playerRank = _finishedActors.IndexOf(PlayerController.Instance) + 1;

        // Gold is paid here only when the bonus level is switched off.
        if(!FirebaseController.BonusLevelOn)
            GameManager.Instance.GoldCount += GameManager.GetEarnedGoldCountForRank(playerRank, _activeActors.Count);

        _opponentsForNextTour.Clear();
        // Opponents are saved only when the player is not last. The loop skips the final entry, so
        // the last finisher is never kept.
        if (playerRank != _finishedActors.Count)
        {
            for (var i = 0; i < _finishedActors.Count - 1; i++)
            {
                if (!_finishedActors[i].IsPlayer)
                    _opponentsForNextTour.Add(_finishedActors[i].playerData);
            }
        }

        var nextLevelSoon = playerRank == _finishedActors.Count;
        // The wait is 0.5 s when the player came last and 3 s otherwise.
        BasicCoroutineHandler.Instance.WaitForSeconds(nextLevelSoon ? .5f : 3f, ()=>
        {
            // Clearing this first stops the camera and progress updates before listeners load the
            // next level.
            _isLevelInitialized = false;
            var levelAiPoint = 0;
            if (playerRank == 1)
                levelAiPoint +=  LevelSucceededPoint;
            else
                levelAiPoint -= LevelFailedPoint;
            // A win adds LevelSucceededPoint and any other rank subtracts LevelFailedPoint; the
            // sum goes through AiPower's clamps.
            AiPower +=levelAiPoint;
            
            this.onLevelCompleted?.Invoke(LevelManager.Instance.CurrentLevel, playerRank);
        });

    }

    public void BonusLevelCompleted(int completedActorCount)
    {
        // Waits CircleRadius (1.5) seconds before paying the gold and notifying listeners.
        BasicCoroutineHandler.Instance.WaitForSeconds(CircleRadius, () =>
        {
            // Pays BonusLevelGoldPerActor for each actor that completed the bonus level.
            GameManager.Instance.GoldCount += completedActorCount * FirebaseController.BonusLevelGoldPerActor;
            this.onBonusLevelCompleted?.Invoke(completedActorCount);
            
        });
    }

    private void Update()
    {
        if (isGameStarted && _isLevelInitialized)
        {
            if(LevelManager.Instance.CurrentLevel.levelType == LevelType.BonusLevel)
                return;
            
            var xValue = 0f;
            // Missing second or third racers report 0 progress.
            if (_activeActors.Count > 1)
            {
                xValue = _activeActors[1].GetCompletedPathRatio();
            }
                
            var yValue = 0f;
            if (_activeActors.Count > 2)
                yValue = _activeActors[2].GetCompletedPathRatio();
                
            LeaderBarManager.Instance.UpdatePlayersProgres(
                _activeActors[0].GetCompletedPathRatio(), 
                xValue , yValue
            );
        }
    }

    private void LateUpdate()
    {
        // Runs in LateUpdate so the camera follows actor positions after every Update has moved
        // them.
        if (_isLevelInitialized)
        {
            var isBonusLevel = LevelManager.Instance.CurrentLevel.levelType == LevelType.BonusLevel;
            UpdateCameraData(isBonusLevel);
        }
    }

    private void UpdateCameraData(bool isBonusLevel)
    {
        var cam = isBonusLevel ? bonusLevelCamera : gameCamera;
        // Moves the camera's parent, not the camera itself.
        var camTransform = cam.transform.parent;
        var currentStage = isBonusLevel ? bonusLevelCharactersController.CurrentStage : PlayerController.Instance.CurrentStage;
        var camData = currentStage.cameraData;
        var actorTransform = isBonusLevel ? currentStage.transform : PlayerController.Instance.transform;
        
        // Follow-rotation mode eases the rig's local pose. The offset is divided by the player's x
        // scale, so a scale of 2 halves it.
        if (currentStage.cameraFollowRotation && !isBonusLevel)
        {
            var lerpValue = Time.deltaTime * 3;
            var position = camData.positionOffset / actorTransform.localScale.x;
            var rotation = camData.rotationOffset;
            camTransform.transform.localPosition = Vector3.Lerp(camTransform.transform.localPosition, position,
                lerpValue);
            camTransform.transform.localRotation =
                Quaternion.Lerp(camTransform.transform.localRotation, rotation, lerpValue);
        }
        else
        {
            // Otherwise the offset is rotated by the stage's yaw and added to the player's
            // position, or the stage's position in the bonus level. The rotation is the stage
            // rotation times the offset. The smoothing factor is framerate-scaled: at 60 fps, 5 ×
            // 0.0167 ≈ 8% of the remaining gap per frame.
            var lerpValue = Time.deltaTime * (isBonusLevel ? 2 : 5);
            var position = actorTransform.transform.position +
                           camData.positionOffset.Rotate(currentStage.Rotation.eulerAngles.y, Vector3.up);
            var rotation = (currentStage.Rotation * camData.rotationOffset);
            camTransform.transform.position = Vector3.Lerp(camTransform.transform.position, position, lerpValue);
            camTransform.transform.rotation = Quaternion.Lerp(camTransform.transform.rotation, rotation, lerpValue);
        }

        // The field of view eases toward the stage's configured value.
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, camData.fov, Time.deltaTime * 3f);
    }

    public void ShakeCamera(float intensity, float time)
    {
        // ShakeTrigger receives the duration first and the intensity second.
        gameCamera.GetComponent<Shake>().ShakeTrigger(time, intensity);
    }
}
