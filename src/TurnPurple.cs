/*
 * Gives two renderers' shared materials their start colors. Once both animators' base layers are
 * in a state named Finished, it switches both to newColor. It restores the start colors on quit.
 */
using UnityEngine;

public class TurnPurple : MonoBehaviour
{
  public bool doIt;
  public Animator blueAnim;
  public Animator redAnim;
  public Color blueColor;
  public Color redColor;
  public Renderer blueRend;
  public Renderer redRend;

  public Color newColor;
    // Start is called before the first frame update
    void Start()
    {
      // sharedMaterial changes the material that everything using it shares, which is why
      // OnApplicationQuit puts the colors back.
      blueRend.sharedMaterial.color = blueColor;
      redRend.sharedMaterial.color = redColor;
    }

    // Update is called once per frame
    void Update()
    {
      if (blueAnim.GetCurrentAnimatorStateInfo(0).IsName("Finished")) {
        if (redAnim.GetCurrentAnimatorStateInfo(0).IsName("Finished")) {
          // doIt is never reset, so newColor is reapplied every frame after this.
          doIt = true;
        }
      }

      if (doIt)
      {
        redRend.sharedMaterial.color = newColor;
        blueRend.sharedMaterial.color = newColor;
      }
    }

    void OnApplicationQuit() {
      blueRend.sharedMaterial.color = blueColor;
      redRend.sharedMaterial.color = redColor;
    }


}
