/*
 * Builds a level as a row of stage prefabs under this object and exposes them by index.
 * CreateLevel picks one of three builders: a bonus level from two random bonus stages, a test
 * level from every known stage when GameManager has no level data, or the given level's obstacles
 * with an optional fun stage. Each builder adds a start stage, its middle stages and a finish
 * stage to _stages, threading one position and direction through all of them. CreateLevel then
 * lifts the level so no stage dips below zero, sums the stage lengths and raises onLevelCreated.
 */
using System.Collections.Generic;
using System.Linq;
using ToolScripts.Extentions;
using UnityEngine;
using Random = UnityEngine.Random;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Only one instance registers; see Awake and OnDestroy.
    /// </summary>
    public static LevelManager Instance { get; private set; }
    /// <summary>
    /// Sum of StageLength over all stages, reset and recomputed by each rebuild in CreateLevel.
    /// </summary>
    public float TotalLevelLength { get; private set; }
    public System.Action onLevelCreated;
    /// <summary>
    /// For bonus and test levels this holds the generated data, not the data passed to CreateLevel.
    /// </summary>
    public DataScripts.Level CurrentLevel;
    private Material _materialInstance;
    /// <summary>
    /// Ordered as start stage, middle stages, finish stage; replaced by a new list on each rebuild.
    /// </summary>
    private List<StageScript> _stages;

    [System.NonSerialized]
    public LevelEndParticleScript LevelEndParticle;

    public List<StageScript> GetAllStages()
    {
        // Returns a copy, so callers adding or removing items leave the level's own list
        // unchanged.
        return new List<StageScript>(_stages);
    }

    public StageScript GetStage(int index)
    {
        // Out-of-range indexes clamp to the ends: with 5 stages, -1 gives stage 0 and 9 gives
        // stage 4.
        return _stages[Mathf.Clamp(index, 0, _stages.Count - 1)];
    }

    /// <summary>
    /// Set only by CreateCurrentLevel to the number of obstacle ids, not counting start, finish or
    /// fun stages.
    /// </summary>
    public int stageCount;
    
    private void Awake()
    {
        // A second manager destroys its own object and leaves the first one registered.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the reference, so destroying a duplicate leaves it
        // in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    
    public void CreateLevel(DataScripts.Level levelData, bool isBonusLevel = false)
    {
        print("Is Bonus Level = " + isBonusLevel);
        
        // A request for the level already built is ignored, so repeated calls neither rebuild nor
        // raise onLevelCreated again.
        if (CurrentLevel == null || levelData.levelId != CurrentLevel.levelId)
        {
            // Unity defers Destroy to the end of the frame, so the old stage objects still exist
            // briefly alongside the new ones.
            ClearLevel();

            TotalLevelLength = 0;
            
            _stages = new List<StageScript>();
            
            if (isBonusLevel)
            {
                CurrentLevel = CreateBonusLevel();
            }
            else
            {
                // Uses Unity's object truth test, so missing or destroyed level data falls back to
                // the test level.
                if (!GameManager.Instance.levelData)
                {
                    CurrentLevel = CreateTestLevel();
                }
                else
                {
                    CurrentLevel = CreateCurrentLevel(levelData);
                }
            }

            // Starting at 0 means only stages reaching below zero move the level; e.g. a lowest
            // point of -5 lifts the object by 5 and offsets each spline by +5.
            var minY = 0.0f;
            foreach (var stage in _stages)
            {
                if (stage.GetMinYPosition() < minY)
                {
                    minY = stage.GetMinYPosition();
                }
            }

            transform.position -= Vector3.up * minY;
            foreach (var stage in _stages)
            {
                stage.SetSplineYPositionOffset(-minY);
            }
            
            Debug.Log("current level: " + CurrentLevel.levelId);
            
            foreach (var stage in _stages)
                TotalLevelLength += stage.StageLength;
            
            // Raised only after stages are placed, offset and measured, so listeners can read the
            // stages and TotalLevelLength.
            onLevelCreated?.Invoke();
        }
    }

    /// <summary>
    /// Chains the start stage, every stage in GamePlayManager's list in order, then the finish
    /// stage, and describes them with level id -1.
    /// </summary>
    private DataScripts.Level CreateTestLevel()
    {
        List<StageScript> allStages = GamePlayManager.Instance.stages;

        var levelData = new DataScripts.Level
        {
            levelId = -1,
            obstacleIds = allStages.Select(stage => stage.stageId).ToList(),
            levelType = LevelType.TestLevel
        };
        
        Vector3 startPos = Vector3.zero;
        Vector3 rayPos = Vector3.forward;

        // add first element
        var startGameObject = Instantiate(GamePlayManager.Instance.startStage.gameObject, transform)
            .GetComponent<StageScript>();
        // startPos and rayPos are passed by ref through every stage in turn, so any update one
        // stage makes carries on to the next.
        startGameObject.SetPositionAndRotation(ref startPos, ref rayPos);
        startGameObject.name = "Initial Stage";

        _stages.Add(startGameObject);

        for (int i = 0; i < allStages.Count; i++)
        {
            StageScript cloneSpline = Instantiate(allStages[i].gameObject, transform).GetComponent<StageScript>();
            cloneSpline.SetPositionAndRotation(ref startPos, ref rayPos);
            cloneSpline.name = $"Obstacle{i + 1}";
            _stages.Add(cloneSpline);
        }

        StageScript endGameObject = Instantiate(GamePlayManager.Instance.finishStage.gameObject, transform)
            .GetComponent<StageScript>();
        endGameObject.SetPositionAndRotation(ref startPos, ref rayPos);
        endGameObject.finalStage = true;
        endGameObject.name = "Final Stage";
        _stages.Add(endGameObject);
        LevelEndParticle = endGameObject.GetComponent<LevelEndParticleScript>();

        return levelData;
    }

    private DataScripts.Level CreateCurrentLevel(DataScripts.Level levelData)
    {
        levelData.levelType = LevelType.NormalLevel;
        var obstacleIds = levelData.obstacleIds;
        stageCount = obstacleIds.Count;

        Vector3 startPos = Vector3.zero;
        Vector3 rayPos = Vector3.forward;

        // add first element
        var startGameObject = Instantiate(GamePlayManager.Instance.startStage.gameObject, transform)
            .GetComponent<StageScript>();
        startGameObject.SetPositionAndRotation(ref startPos, ref rayPos);
        startGameObject.name = "Initial Stage";

        _stages.Add(startGameObject);

        var allStages = GamePlayManager.Instance.stages;
        var allFunStages = GamePlayManager.Instance.funStages;

        // FunStageFrequency acts as a percent chance: Random.Range(0, 100) yields 0 to 99, so a
        // value of 30 passes on 30 of 100 rolls. A level with a single obstacle never gets a fun
        // stage.
        var addFunStage = stageCount > 1 && Random.Range(0, 100) < FirebaseController.FunStageFrequency;
        // The int maximum is exclusive, so with 4 obstacles placeAt is 0, 1 or 2 and the fun stage
        // never follows the last obstacle.
        var placeAt = addFunStage ? Random.Range(0, stageCount - 1) : -1;
        
        for (int i = 0; i < stageCount; ++i)
        {
            // Find returns null for an id with no matching stage, and the .gameObject access then
            // throws.
            StageScript cloneSpline = Instantiate(
                allStages.Find(stg => stg.stageId == obstacleIds[i])
                    .gameObject, transform).GetComponent<StageScript>();
            cloneSpline.SetPositionAndRotation(ref startPos, ref rayPos);
            cloneSpline.name = $"Obstacle{i + 1}";
            _stages.Add(cloneSpline);

            if (placeAt == i)
            {
                // Inserted right after obstacle placeAt, taking the next position in the chain.
                var funStage = Instantiate(allFunStages.RandomItem().gameObject, transform).GetComponent<StageScript>();
                funStage.SetPositionAndRotation(ref startPos, ref rayPos);
                funStage.name = "FunStage";
                _stages.Add(funStage);
            }
        }
        
        var endGameObject = Instantiate(GamePlayManager.Instance.finishStage.gameObject, transform)
            .GetComponent<StageScript>();
        endGameObject.SetPositionAndRotation(ref startPos, ref rayPos);
        endGameObject.finalStage = true;
        endGameObject.name = "Final Stage";
        _stages.Add(endGameObject);
        LevelEndParticle = endGameObject.GetComponent<LevelEndParticleScript>();
        return levelData;
    }

    /// <summary>
    /// Draws two items from the bonus stage list and ends with bonusFinalStage instead of
    /// finishStage; the level id is a random int from 1000 to 1499.
    /// </summary>
    private DataScripts.Level CreateBonusLevel()
    {
        List<StageScript> lvls = GamePlayManager.Instance.bonusStages;
        List<StageScript> bonusLvls = new List<StageScript>();
        
        for (int i = 0; i < 2; i++)
        {
            bonusLvls.Add(lvls.RandomItem());
        }
        
        var levelData = new DataScripts.Level
        {
            levelId = Random.Range(1000, 1500),
            obstacleIds = bonusLvls.Select(stage => stage.stageId).ToList(),
            levelType = LevelType.BonusLevel
        };
        
        Vector3 startPos = Vector3.zero;
        Vector3 rayPos = Vector3.forward;

        // add first element
        var startGameObject = Instantiate(GamePlayManager.Instance.startStage.gameObject, transform)
            .GetComponent<StageScript>();
        startGameObject.SetPositionAndRotation(ref startPos, ref rayPos);
        startGameObject.name = "Initial Stage";

        _stages.Add(startGameObject);

        for (int i = 0; i < bonusLvls.Count; i++)
        {
            StageScript cloneSpline = Instantiate(bonusLvls[i].gameObject, transform).GetComponent<StageScript>();
            cloneSpline.SetPositionAndRotation(ref startPos, ref rayPos);
            cloneSpline.name = $"Obstacle{i + 1}";
            _stages.Add(cloneSpline);
        }

        StageScript endGameObject = Instantiate(GamePlayManager.Instance.bonusFinalStage.gameObject, transform)
            .GetComponent<StageScript>();
        endGameObject.SetPositionAndRotation(ref startPos, ref rayPos);
        endGameObject.finalStage = true;
        endGameObject.name = "Final Stage";
        _stages.Add(endGameObject);
        LevelEndParticle = endGameObject.GetComponent<LevelEndParticleScript>();
        
        return levelData;
    }


    public float LengthOfStage(int index)
    {
        // Recomputes the spline length on each call; unlike GetStage the index is not clamped, so
        // an out-of-range index throws.
        return _stages[index].GetComponent<Dreamteck.Splines.SplineComputer>().CalculateLength();
    }

    public Dreamteck.Splines.SplineComputer GetSplineComputerForStage(int stageIndex)
    {
        return _stages[stageIndex].GetComponent<Dreamteck.Splines.SplineComputer>();
    }

    /// <summary>
    /// Removes every child of this object, not only the stages listed in _stages.
    /// </summary>
    private void ClearLevel()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
}
