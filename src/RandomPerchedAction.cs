using UnityEngine;

public class RandomPerchedAction : StateMachineBehaviour
{
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The int overload of Random.Range excludes the maximum, so the value is 0, 1 or 2.
        animator.SetFloat("RandomAction", Random.Range(0, 3));
    }
}
