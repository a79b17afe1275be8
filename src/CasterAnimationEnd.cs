/*
 * Raises an event each time the animator exits the state this behaviour is attached to.
 */
using System.Collections; using UnityEngine;

public class CasterAnimationEnd : StateMachineBehaviour {
    public delegate void AnimatorEvent();
    public event AnimatorEvent OnCasterAnimationEnd;
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Skipped when nothing has subscribed.
        if (OnCasterAnimationEnd != null)
            OnCasterAnimationEnd();
    }
}
