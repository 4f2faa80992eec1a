/*
 * In-game text console. Holding Right Alt, or Left Alt with X, shows the canvas and focuses the
 * field; Escape hides it and Return submits. The typed text is broadcast as a method name to every
 * root object of the active scene and all of its children. Any component with a method of that
 * name runs it; typing UnlockBridgeIsland, for example, calls the method below.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;

public class ToriDebugger : MonoBehaviour {
	public InputField inputField;
	public GameObject canvas;
	public bool consoleUp;
	public GameObject bridgeIsland;

  public void Start() {
    inputField.DeactivateInputField();
    canvas.SetActive(false);
    consoleUp = false;
    print("started Debugger");
  }

  public void Update() {
    if (Input.GetKey(KeyCode.RightAlt) || (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.X)) ) {
      inputField.ActivateInputField();
      canvas.SetActive(true);
      consoleUp = true;
    }
    // Return submits and closes the console in the same frame, so holding the key does not resend
    // the command.
    if (consoleUp) {
      if (Input.GetKey(KeyCode.Escape)) {
        inputField.DeactivateInputField();
        canvas.SetActive(false);
        consoleUp = false;
      } else if (Input.GetKey(KeyCode.Return)) {
        OnEndEdit(inputField);
      }
    }
  }

  public void OnEndEdit(InputField field)
  {
    string text = field.text;
    var rootObjects = SceneManager.GetActiveScene().GetRootGameObjects();
    foreach (GameObject o in rootObjects) {
      o.BroadcastMessage(text, SendMessageOptions.DontRequireReceiver);
    }
    inputField.DeactivateInputField();
    canvas.SetActive(false);
    consoleUp = false;
    print("Checked commands");
  }

  public void UnlockBridgeIsland() {
    bridgeIsland.SetActive(true);
  }
}
