/*
 * When the animator state exits, raises OnAnimationEnd, then clears the StopTeleport or StopLever
 * bool on a PlayerAgent that is in the matching TeleportDown or Lever action state.
 */
using UnityEngine;

public class AnimationEnd : StateMachineBehaviour
{
    public delegate void AnimatorEvent();
    public event AnimatorEvent OnAnimationEnd = null;
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnAnimationEnd != null)
            OnAnimationEnd.Invoke();
        // AnimationManager sets these bools true to stop early, so clearing them here keeps them
        // from staying true once the state has ended.
        if (animator.GetComponent<PlayerAgent>())
        {
            if (animator.GetComponent<PlayerAgent>().ActionState == Agent.AgentActionState.TeleportDown)
                animator.SetBool("StopTeleport", false);
            else if (animator.GetComponent<PlayerAgent>().ActionState == Agent.AgentActionState.Lever)
                animator.SetBool("StopLever", false);
        }
    }
}
