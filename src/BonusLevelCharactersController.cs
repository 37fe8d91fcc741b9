using System.Collections.Generic;
using System.Linq;
using GameUI;
using UnityEngine;

/// <summary>
/// The bonus level's group of characters. They run together while the screen is held and a hit one is
/// out; when none is left running, the bonus level is completed with the count of those that finished.
/// </summary>
public class BonusLevelCharactersController : MonoBehaviour
{
    public List<ActorControllerBase> allActors;

    private bool _isCompleted;

    /// <summary>
    /// The stage of the first character still in the run, which the bonus camera follows.
    /// </summary>
    public StageScript CurrentStage =>
        (allActors.FirstOrDefault(actor => actor.isActiveAndEnabled) ?? allActors[0]).CurrentStage;

    private void OnEnable()
    {
        _isCompleted = false;
        SetCharacterTexture(StoreManager.Instance.ShirtInUse());
        foreach (var actor in allActors)
        {
            actor.SetCurrentStage(0);
            actor.ResetActor();
        }
    }

    public void SetCharacterTexture(Texture texture)
    {
        foreach (var actor in allActors)
            actor.SetCharacterTexture(texture);
    }

    private void Update()
    {
        if (_isCompleted || !GamePlayManager.Instance.isGameStarted ||
            allActors.Any(actor => actor.isActiveAndEnabled && !actor.IsLevelCompleted))
            return;
        _isCompleted = true;
        GamePlayManager.Instance.BonusLevelCompleted(allActors.Count(actor => actor.IsLevelCompleted));
    }
}
