/*
 * Keeps the sky's current three colors and band ends and writes them to the main camera's skybox
 * material. Start caches the Flight object, every SkyColorCenterPoint and that material, then
 * applies the inspector values. SetNewSkyColor copies a zone's values into the fields and applies
 * them. UpdateSkyColorPoints re-scans the zones, and each zone calls it when destroyed.
 */
using UnityEngine;
public class SkyColorSelector : MonoBehaviour {

  Flight bird;
  Material sky;
  SkyColorCenterPoint[] points;

  public Color currentSkyBottom, currentSkyMid, currentSkytop;
  [Range(0,1)]
  public float bottomEnd;
  [Range(0,1)]
  public float midEnd;
  
  public void Start(){
    bird = FindObjectOfType<Flight>();
    points = FindObjectsOfType<SkyColorCenterPoint>();
    print("There are " + points.Length);
    sky = Camera.main.GetComponent<Skybox>().material;
    
    SetDefaultColor();
  }

  public void Update() {
  }

  public void UpdateSkyColorPoints() {
    points = FindObjectsOfType<SkyColorCenterPoint>();
  }

  public void SetDefaultColor() {

    sky.SetColor("_BottomColor", currentSkyBottom);
    sky.SetColor("_MidColor", currentSkyMid);
    sky.SetColor("_TopColor", currentSkytop);
    sky.SetFloat("_BottomEnd", bottomEnd);
    sky.SetFloat("_MidEnd", midEnd);
  }

  /// <summary>
  /// The fields are updated too, so a later SetDefaultColor reapplies this zone rather than the
  /// inspector values.
  /// </summary>
  public void SetNewSkyColor(SkyColorCenterPoint s) {

    currentSkyBottom = s.bottomColor;
    currentSkyMid = s.midColor;
    currentSkytop = s.topColor;
    bottomEnd = s.bottomSectionEnd;
    midEnd = s.midSectionEnd;
    sky.SetColor("_BottomColor", currentSkyBottom);
    sky.SetColor("_MidColor", currentSkyMid);
    sky.SetColor("_TopColor", currentSkytop);
    sky.SetFloat("_BottomEnd", s.bottomSectionEnd);
    sky.SetFloat("_MidEnd", s.midSectionEnd);
  }

}
