using UnityEngine;

/// <summary>
/// One character model of an actor: its store id, its renderer and animation, and its lane.
/// </summary>
public class CharacterBase : MonoBehaviour
{
    public int characterId;
    public Renderer meshRenderer;
    public AnimationBase animController;

    /// <summary>
    /// The lane, in lane widths to the right of the path.
    /// </summary>
    public float PositionOffset { get; set; }

    public Animator Animator => animController.anim;
}
