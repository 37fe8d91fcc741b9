using System.Collections;
using UnityEngine;

/// <summary>
/// A character animation that takes over from running, such as climbing. It blends its animator
/// layer in as it starts; its actor does not run on the animation's stage while it is not ready.
/// </summary>
public abstract class AnimationBase : MonoBehaviour
{
    public bool isReady = true;
    public Animator anim;
    public Rigidbody rigid;
    public int layerIndex;
    public float startDuration = 0.5f;
    public float endDuration = 0.5f;

    public abstract void StartAnim();

    public abstract void EndAnim(bool resetFoward = true);

    protected IEnumerator ChangeAnim()
    {
        for (var time = 0f; time < startDuration; time += Time.deltaTime)
        {
            anim.SetLayerWeight(layerIndex, time / startDuration);
            yield return null;
        }
        anim.SetLayerWeight(layerIndex, 1);
    }

    public void Stop()
    {
        StopAllCoroutines();
        anim.SetLayerWeight(layerIndex, 0);
    }

    public void ResetAnim()
    {
        Stop();
        isReady = true;
    }
}
