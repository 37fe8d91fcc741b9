using System;
using System.Collections.Generic;
using DataScripts;
using GameUI;
using UnityEngine;

/// <summary>
/// An actor of the race. Once the game has started it runs along the level's stages at its speed
/// times GamePlayManager.GlobalSpeedMultiplier while it wants to; past a stage's last point it goes on
/// to the next, and at the end of the final stage it completes the level and dances.
/// </summary>
public class ActorControllerBase : MonoBehaviour
{
    public List<CharacterBase> characters;
    public PlayerData playerData = new PlayerData();
    public float speed = 4.5f;

    public Action onActorCompletedLevel;

    private CharacterBase _selectedCharacter;
    private int _stageIndex;
    private float _respawnTime;

    public virtual bool IsPlayer => false;

    public bool IsLevelCompleted { get; set; }

    public bool IsKnockedOut { get; private set; }

    /// <summary>
    /// The first character until SetCharacterType picks another.
    /// </summary>
    public CharacterBase SelectedCharacter => _selectedCharacter ? _selectedCharacter : characters[0];

    public StageScript CurrentStage { get; private set; }

    public float DistanceOnStage { get; private set; }

    /// <summary>
    /// The length of the stages behind the actor and its distance on the current one.
    /// </summary>
    public float CompletedPathLength
    {
        get
        {
            var length = DistanceOnStage;
            for (var i = 0; i < _stageIndex; i++)
                length += LevelManager.Instance.LengthOfStage(i);
            return length;
        }
    }

    public float GetCompletedPathRatio()
    {
        return CompletedPathLength / LevelManager.Instance.TotalLevelLength;
    }

    public void SetCurrentStage(int stageIndex)
    {
        _stageIndex = Mathf.Clamp(stageIndex, 0, LevelManager.Instance.GetAllStages().Count - 1);
        CurrentStage = LevelManager.Instance.GetStage(_stageIndex);
        DistanceOnStage = 0;
    }

    /// <summary>
    /// Back to the start of the current stage, up and running.
    /// </summary>
    public virtual void ResetActor()
    {
        DistanceOnStage = 0;
        IsKnockedOut = false;
        SelectedCharacter.animController.ResetAnim();
        SelectedCharacter.Animator.SetFloat("DanceId", -1);
        if (CurrentStage)
            UpdatePosition();
    }

    public void SetVisible(bool visible)
    {
        foreach (var character in characters)
            character.meshRenderer.enabled = visible;
    }

    public void SetCharacterType(int characterId)
    {
        _selectedCharacter = characters.Find(character => character.characterId == characterId);
        foreach (var character in characters)
            character.gameObject.SetActive(character == SelectedCharacter);
        playerData.characterTypeId = characterId;
    }

    /// <summary>
    /// Dresses every character in the shirt, whose store item gives the actor's colour.
    /// </summary>
    public void SetCharacterTexture(Texture texture)
    {
        foreach (var character in characters)
            character.meshRenderer.material.mainTexture = texture;
        playerData.skinTexture = texture;
        playerData.skinColor = StoreManager.Instance.GetItemDataFromTexture(texture).shirtColor;
    }

    public void SetAnimation(int animationId)
    {
        playerData.finishAnimationId = animationId;
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    /// <summary>
    /// A hammer's hit: on a bonus level the actor is out, otherwise it starts again at the start of its
    /// stage after GamePlayManager.actorRespawnTime.
    /// </summary>
    public void KnockOut()
    {
        if (IsKnockedOut || IsLevelCompleted)
            return;
        if (LevelManager.Instance.CurrentLevel.levelType == LevelType.BonusLevel)
        {
            SetActive(false);
            return;
        }
        IsKnockedOut = true;
        _respawnTime = Time.time + GamePlayManager.Instance.actorRespawnTime;
    }

    protected virtual bool WantsToRun()
    {
        return Input.GetMouseButton(0);
    }

    protected virtual void CompleteLevel()
    {
        IsLevelCompleted = true;
        onActorCompletedLevel?.Invoke();
        SelectedCharacter.Animator.SetFloat("DanceId", playerData.finishAnimationId);
    }

    private void Update()
    {
        if (!CurrentStage || !GamePlayManager.Instance.isGameStarted || IsLevelCompleted)
            return;
        if (IsKnockedOut)
        {
            if (Time.time < _respawnTime)
                return;
            IsKnockedOut = false;
            DistanceOnStage = 0;
        }
        var animation = SelectedCharacter.animController;
        if ((animation.isReady || !CurrentStage.ladderStage) && WantsToRun())
            Run(speed * GamePlayManager.GlobalSpeedMultiplier * Time.deltaTime);
        UpdatePosition();
    }

    private void Run(float distance)
    {
        DistanceOnStage += distance;
        while (DistanceOnStage >= CurrentStage.StageLength)
        {
            if (CurrentStage.finalStage)
            {
                DistanceOnStage = CurrentStage.StageLength;
                CompleteLevel();
                return;
            }
            var rest = DistanceOnStage - CurrentStage.StageLength;
            if (CurrentStage.ladderStage)
                SelectedCharacter.animController.EndAnim();
            SetCurrentStage(_stageIndex + 1);
            DistanceOnStage = rest;
            if (CurrentStage.ladderStage)
                SelectedCharacter.animController.StartAnim();
        }
    }

    private void UpdatePosition()
    {
        transform.position = CurrentStage.ReCalculateCurrentPosition(this);
        transform.rotation = CurrentStage.GetRotation(DistanceOnStage);
    }
}
