/*
 * Drives the ladder animation. While ApplyRootMotion is set, the animator's root motion moves the
 * rigidbody, but only in states tagged "Motion". Root motion is on for startDuration after
 * StartAnim and for endDuration after EndAnim. On finish, the actor is snapped to the position its
 * stage recalculates for it.
 */
using System.Collections;

using UnityEngine;

public class LadderAnim : AnimationBase
{
    public bool ApplyRootMotion { get; private set; }

    public override void StartAnim()
    {
        isReady = false;
        ApplyRootMotion = true;
        anim.SetBool("OnLadder", true);
        StartCoroutine(ChangeAnim());
        StartCoroutine(WaitStart());
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(startDuration);
        // Root motion stops once the start phase ends, so the climb is no longer moved by the
        // animation.
        isReady = true;
        ApplyRootMotion = false;
    }

    void OnAnimatorMove()
    {
        if (ApplyRootMotion)
            if (anim.GetCurrentAnimatorStateInfo(layerIndex).IsTag("Motion"))
                rigid.position += anim.deltaPosition;
               
    }

    public override void EndAnim(bool resetFoward = true)
    {
        isReady = false;
        anim.SetBool("OnLadder", false);
        Stop();
        StartCoroutine(WaitFinish());
    }

    IEnumerator WaitFinish()
    {
        ApplyRootMotion = true;
        yield return new WaitForSeconds(endDuration);
        ApplyRootMotion = false;
        anim.SetTrigger("Finish");

        ActorControllerBase actorController = GetComponentInParent<ActorControllerBase>();
        // Snapping to the stage's recalculated position removes any drift the root motion
        // introduced.
        Vector3 lastPosition = actorController.CurrentStage.ReCalculateCurrentPosition(actorController);
        rigid.transform.position = lastPosition;
    }
}
