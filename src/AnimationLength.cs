/*
 * Copies the entered state's length into the object's AnimationManager as CurrentAnimTime, and
 * sets it back to zero when that state exits.
 */
using UnityEngine;

public class AnimationLength : StateMachineBehaviour
{
    private AnimationManager animManager = null;
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animManager = animator.GetComponent<AnimationManager>();
        animManager.CurrentAnimTime = stateInfo.length;
    }
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animManager.CurrentAnimTime = 0;
    }
}
