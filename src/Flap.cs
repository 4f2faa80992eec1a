using UnityEngine;

public class Flap : StateMachineBehaviour
{
    //values for randomly generated gliding time
    public float minGlideTime, maxGlideTime;
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Clamped so that entering again at zero keeps the count at 0 instead of going negative.
        animator.SetInteger("flaps", Mathf.Max(animator.GetInteger("flaps") - 1, 0));
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetInteger("flaps") == 0)
        {
            // Climbing halves the glide: with 2 and 6, the glide time falls between 1 and 3.
            if (animator.GetBool("Going Up"))
            {
                animator.SetFloat("timeToGlide", Random.Range(minGlideTime, maxGlideTime) / 2);
            }
            else
            {
                animator.SetFloat("timeToGlide", Random.Range(minGlideTime, maxGlideTime));
            }
        }
    }
}
