/*
 * Plays a clip into a render texture sized to the clip and shows it in a RawImage. The image keeps
 * its x scale, and its y scale is set from the clip's aspect ratio.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class Video : MonoBehaviour {
  public VideoPlayer player;
  public RawImage image;
  RenderTexture text; 
  

	// Use this for initialization
	void Start () {
    text = new RenderTexture((int)player.clip.width, (int)player.clip.height, 0);
    
    player.targetTexture = text;
    image.texture = text;
    Vector3 scale = image.transform.localScale;
    // A 1920×1080 clip with y scale 1 gives 1080 / 1920 = 0.5625.
    scale.y = ((float)player.clip.height / (float)player.clip.width) * scale.y;
    image.transform.localScale = scale;

	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
