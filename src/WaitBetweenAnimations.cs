/*
 * Animator state behaviour that sets the Wait parameter to a random time between the two bounds on
 * entry, then counts it down by frame time while the state runs.
 */
using UnityEngine;

public class WaitBetweenAnimations : StateMachineBehaviour {
  public float minTimeBetweenActions, maxTimeBetweenActions;
  
  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    animator.SetFloat("Wait", Random.Range(minTimeBetweenActions, maxTimeBetweenActions));
  }
  
  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    // Counting stops after Wait first goes negative; for example, 0.01 minus a 0.016 s frame
    // leaves -0.006.
    if (animator.GetFloat("Wait") >= 0) {
      animator.SetFloat("Wait", animator.GetFloat("Wait") - Time.deltaTime);
    }
  }
}
