using FMODUnity;
using UnityEngine;

public class ToriRock : MonoBehaviour {

  [Header("Event object to be triggered when the correct sound is placed")]
  public GameObject eventHandler;
  GameObject parent;
  public ParticleSystem frontError;
  public ParticleSystem backError;
  [Header("Type name of the sound")]
  public string nameOfCorrectSound;
  public bool solved;
  [FMODUnity.EventRef]
  public string SuccessSound;

  public void Start() {
    solved = false;
  }

  /// <summary>
  /// Prefix match over nameOfCorrectSound's length. A longer name still matches, a shorter one
  /// does not, and an empty expected name matches anything.
  /// </summary>
  public bool IsCorrectSound(string name) {
    for (int i = 0; i < nameOfCorrectSound.Length; i++) {
      if (i >= name.Length || name[i] != nameOfCorrectSound[i]) return false;
    }
    return true;
  }

  public void PlaceSound() {
    // RequireReceiver makes Unity log an error if eventHandler has no DoEvent.
    eventHandler.SendMessage("DoEvent", new object[0], SendMessageOptions.RequireReceiver);
    Camera.main.GetComponent<ScreenShaderDispatch>().StartFlash();
    FMODUnity.RuntimeManager.PlayOneShot(SuccessSound, transform.position);
  }

  public void OnFlownThrough() {
    // Deactivates the parent, which hides this rock too.
    transform.parent.gameObject.SetActive(false);
  }
}
