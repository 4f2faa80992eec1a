using UnityEngine;

public class Glide : StateMachineBehaviour
{
    public int maxFlaps;

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The timer keeps dropping every frame in this state and can go below zero, since it is
        // never clamped.
        animator.SetFloat("timeToGlide", animator.GetFloat("timeToGlide") - Time.deltaTime);
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Random.Range with ints excludes the upper bound, so the flap count lies between 1 and
        // maxFlaps-1.
        animator.SetInteger("flaps", Random.Range(1, maxFlaps));
    }
}
