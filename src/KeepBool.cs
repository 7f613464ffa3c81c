/*
 * Animator state behaviour that sets a named bool parameter to status on every update of its
 * state, and optionally to the opposite value when the state exits.
 */
using UnityEngine;

public class KeepBool : StateMachineBehaviour {

    public string boolName;
    public bool status;

    public bool resetOnExit;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(boolName, status);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(resetOnExit)
        {
            animator.SetBool(boolName, !status);
        }
    }

}
