/*
 * Raises OnAnimationStart each time its animator state is entered, and does nothing else.
 */
using UnityEngine;

public class AnimationStart : StateMachineBehaviour
{
    public delegate void AnimatorEvent();

    public event AnimatorEvent OnAnimationStart = null;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnAnimationStart != null)
            OnAnimationStart.Invoke();
    }

}
