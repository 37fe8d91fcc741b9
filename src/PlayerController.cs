using GameUI;

/// <summary>
/// The player's actor: it runs while the screen is held, wears what is equipped in the store, and its
/// finish completes the level.
/// </summary>
public class PlayerController : ActorControllerBase
{
    public static PlayerController Instance { get; private set; }

    public override bool IsPlayer => true;

    private void Awake()
    {
        Instance = this;
    }

    public override void ResetActor()
    {
        var store = StoreManager.Instance;
        SetCharacterType(store.CharacterInUse());
        SetCharacterTexture(store.ShirtInUse());
        SetAnimation(store.AnimationInUse());
        base.ResetActor();
    }

    protected override void CompleteLevel()
    {
        base.CompleteLevel();
        LevelManager.Instance.LevelEndParticle.PlayParticle();
        GamePlayManager.Instance.LevelCompleted();
    }
}
