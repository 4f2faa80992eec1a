/*
 * Animator state behaviour that moves the object forward by walkDistance over walkDuration
 * seconds, then sets walkFinished.
 */
using UnityEngine;

public class WalkForward : StateMachineBehaviour {
  
  public float walkDistance, walkDuration;
  
  Vector3 startPosition, endPosition;
  float percentComplete;
  
  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    percentComplete = 0;
    startPosition = animator.gameObject.transform.position;
    // The target is fixed from the facing at entry, so turning during the walk does not change it.
    endPosition = startPosition + animator.gameObject.transform.forward * walkDistance;
    Debug.Log(startPosition + ", " + endPosition);
  }
  
  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    if (percentComplete < 1) {
      // With walkDuration 2 and 0.02 s frames, this adds 0.01 per frame. Lerp clamps at 1; after
      // that, each frame snaps to endPosition and sets walkFinished again.
      percentComplete += Time.deltaTime / walkDuration;
      animator.transform.position = Vector3.Lerp(startPosition, endPosition, percentComplete);
    } else {
      animator.transform.position = endPosition;
      animator.SetBool("walkFinished", true);
    }
  }
}
