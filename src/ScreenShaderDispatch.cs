/*
 * Drives a chain of full-screen image effects for the camera and animates their inputs. Each
 * frame, Update ages the distance-effect emitters, cross-fades between random noise textures, and
 * every eighth of a second swaps in a random paper texture with a new sign combination for xMult
 * and yMult. OnRenderImage then blits the frame through the distance-effect material, an optional
 * timed flash, and finally the paper post material. Emitters are queued by AddDistanceEmitter and
 * kept as parallel origin and age lists in a nested helper, which also culls them against the
 * frustum. Start must run first, since it creates that helper and caches the property IDs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenShaderDispatch : MonoBehaviour {
	[Header("Paper texture stuff")]
  public Material postShader;
  public Texture2D[] paperTextures;
  public Texture2D[] noiseTextures;

  public Material blurMat;

  public Material extractMat;

  public Material distanceEffectMat;

  public Material flashMat;

  /// <summary>
  /// Caps how many emitters AddDistanceEmitter accepts, and is also the fixed length of the arrays
  /// uploaded to the distance shader, so every visible emitter gets a slot.
  /// </summary>
  const int MAX_COUNT_DISTROBUTION = 10;


  public Color noMansLandColor;

  public Region CurrentRegion;

  int noMansColorHandle;

  int xMultHandle;
  int yMultHandle;

  int frame = 0;

  /// <summary>
  /// Seconds since the last paper swap. Update subtracts 0.125 instead of resetting, so the
  /// remainder carries over.
  /// </summary>
  float paperChangeT = 0.0f;

  RenderTexture grainMap;

  RenderTexture grainBlur;
  RenderTexture grainBlur2;

  float xOrientation = 1.0f;
  float yOrientation = 1.0f;

  bool startFlash = false;

  DistanceEffectItems dei;

  /// <summary>
  /// Index of the paper texture on screen. It starts at 0, matching the texture Start assigns, so
  /// the first swap picks a different one.
  /// </summary>
  int currentPaperTexture;

  /// <summary>
  /// Last orientation case, 0 to 3. It starts at 0, which matches the +1, +1 multipliers Start
  /// uploads.
  /// </summary>
  int flip;

  public int noise2 = 1;

  /// <summary>
  /// Cross-fade position uploaded as noiseLerp. It rises by three per second and wraps to 0 once it
  /// passes 1.
  /// </summary>
  float noiseLerp;

  public int noise1;

  public float flashDuration = 20;

  /// <summary>
  /// Flash progress from 0 to 1, advanced by deltaTime / flashDuration, so a flashDuration of 20
  /// makes a flash last about 20 seconds.
  /// </summary>
  float flashT;

  public AnimationCurve flashCurve;

  /// <summary>
  /// Signed distance of point from the plane through plane with the given normal. It is positive on
  /// the side the normal points to, and is a true distance only for a unit normal.
  /// </summary>
  float DistanceFromPlane(Vector3 plane, Vector3 normal, Vector3 point) {
  	return Vector3.Dot(point - plane, normal);
  }

  /// <summary>
  /// Ages every emitter by deltaTime, then drops any older than one second. Both lists lose the
  /// same index, so origins and times stay paired.
  /// </summary>
  void UpdateDistanceEffectItems() {
  	for (int i = 0; i < dei.times.Count; i++) {
  		dei.times[i] += Time.deltaTime;
  	}

  	int index = 0;
  	// index only advances when nothing is removed, because RemoveAt shifts the next item into the
  	// current slot.
  	while (index < dei.times.Count) {
  		if (dei.times[index] > 1) {
  			dei.times.RemoveAt(index);
  			dei.origins.RemoveAt(index);
  		} else {
  			index ++;
  		}
  	}
  }

  /// <summary>
  /// Packs the emitters that pass the frustum test into the front of full-capacity arrays and
  /// uploads their count; slots past _Count stay zero. With no emitters only _Count = 0 is sent,
  /// and the arrays from the last upload stay on the material.
  /// </summary>
  void SetDistanceEffectUniforms() {
  	
  	if (dei.times.Count > 0) {
  		float[] newTimes = new float[MAX_COUNT_DISTROBUTION];
  		Vector4[] newOrigins = new Vector4[MAX_COUNT_DISTROBUTION];
	  	Plane[] frustum = GeometryUtility.CalculateFrustumPlanes(Camera.main);
	  	int index = 0;
	  	for (int i = 0; i < dei.times.Count; i++) {
	  		if (dei.Visible(i, frustum)) {
	  			newTimes[index] = dei.times[i];
	  			newOrigins[index] = dei.origins[i];
		  		index ++;
		  	}
	  	}
	  	distanceEffectMat.SetInt("_Count", index);
			distanceEffectMat.SetVectorArray("_Origins", newOrigins);
			distanceEffectMat.SetFloatArray("_Times", newTimes);
		} else {
			distanceEffectMat.SetInt("_Count",  0);
		}
			
  }

	// Use this for initialization
	public void Start () {
    // dei must exist before Update or OnRenderImage touch it.
    dei = new DistanceEffectItems();
    noMansColorHandle = Shader.PropertyToID("_NoMansColor");
    xMultHandle = Shader.PropertyToID("xMult");
    yMultHandle = Shader.PropertyToID("yMult");    
    postShader.SetFloat(xMultHandle, xOrientation);
    postShader.SetFloat(yMultHandle, yOrientation);
    postShader.SetColor(noMansColorHandle, noMansLandColor);
    // Shows paperTextures[0] first, which is why currentPaperTexture starts at 0.
    postShader.SetTexture("_WoodBlockPrint", paperTextures[0]);
    // The grain textures are sized from the screen at Start and are not rebuilt if the screen size
    // changes later.
    grainMap = SetupGrainMap();
    grainBlur = SetupGrainBlur();
    grainBlur2 = SetupGrainBlur();
    grainMap.Create();
    grainBlur.Create();
    grainBlur2.Create();

    if (!grainMap.IsCreated()) print("grainMap not created");
    if (!grainBlur.IsCreated()) print("grainBlur not created");
    if (!grainBlur2.IsCreated()) print("grainBlur2 not created");

    UploadGaussianArray();
  }

  /// <summary>
  /// Weights for the centre tap and four offsets on each side. The centre plus twice the other four
  /// sums to about 1 (0.227027 + 2 × 0.386486), so the blur keeps overall brightness.
  /// </summary>
  void UploadGaussianArray() {
  	float[] kernel = new float[5] {0.227027f, 0.1945946f, 0.1216216f, 0.054054f, 0.016216f};
  	blurMat.SetFloatArray("_weight", kernel);
  }

  /// <summary>
  /// Single-channel half-float target at one eighth of the screen on each axis (&gt;&gt; 3), with
  /// random write and no depth or mips. For example, 1920×1080 gives 240×135.
  /// </summary>
  RenderTexture SetupGrainBlur() {
  	return new RenderTexture(new RenderTextureDescriptor() {
  		autoGenerateMips = false,
  		colorFormat = RenderTextureFormat.RHalf,
  		depthBufferBits = 0,
  		dimension = UnityEngine.Rendering.TextureDimension.Tex2D,
  		enableRandomWrite = true,
  		height = Screen.height >> 3,
  		width = Screen.width >> 3,
  		memoryless = RenderTextureMemoryless.None,
  		msaaSamples = 1,
  		shadowSamplingMode = UnityEngine.Rendering.ShadowSamplingMode.None,
  		sRGB = false,
  		useMipMap = false,
  		volumeDepth = 1
  	});
  }

  /// <summary>
  /// Same format as SetupGrainBlur, but at full screen size.
  /// </summary>
  RenderTexture SetupGrainMap() {
  	return new RenderTexture(new RenderTextureDescriptor() {
  		autoGenerateMips = false,
  		colorFormat = RenderTextureFormat.RHalf,
  		depthBufferBits = 0,
  		dimension = UnityEngine.Rendering.TextureDimension.Tex2D,
  		enableRandomWrite = true,
  		height = Screen.height,
  		width = Screen.width,
  		memoryless = RenderTextureMemoryless.None,
  		msaaSamples = 1,
  		shadowSamplingMode = UnityEngine.Rendering.ShadowSamplingMode.None,
  		sRGB = false,
  		useMipMap = false,
  		volumeDepth = 1
  	});
  }

  /// <summary>
  /// Only extractMat gets this color; postShader keeps the noMansLandColor set in Start.
  /// </summary>
  public void SetNoMansLandColor(Color c) {
  	extractMat.SetColor(noMansColorHandle, c);
  }

  /// <summary>
  /// Redraws until the index differs from currentPaperTexture, so the same paper never shows twice
  /// in a row.
  /// </summary>
  Texture2D randomPaperTexture() {
    int random = Random.Range(0, paperTextures.Length);
    while (random == currentPaperTexture) {
      random = Random.Range(0, paperTextures.Length);
    }
    currentPaperTexture = random;
    return paperTextures[random];
  }

  /// <summary>
  /// Picks a sign pair for xMult and yMult that differs from the previous one: case 0 is (+1, +1),
  /// 1 negates x, 2 negates y, and 3 negates both.
  /// </summary>
  void setRandomPaperOrientation() {
    int random = Random.Range(0,4);
    while (random == flip) {
      random = Random.Range(0,4);
    }
    flip = random;
    switch (random) {
    case 0:
      postShader.SetFloat(xMultHandle, 1f);
      postShader.SetFloat(yMultHandle, 1f);
      break;
    case 1:
      postShader.SetFloat(xMultHandle, -1f);
      postShader.SetFloat(yMultHandle, 1f);
      break;
    case 2:
      postShader.SetFloat(xMultHandle, 1f);
      postShader.SetFloat(yMultHandle, -1f);
      break;
    case 3:
      postShader.SetFloat(xMultHandle, -1f);
      postShader.SetFloat(yMultHandle, -1f);
      break;
    }
  }

  /// <summary>
  /// Redraws until the index differs from dont.
  /// </summary>
  int RandomNoiseTextureIndex(int dont) {
    int i;
    do {
      i = Random.Range(0, noiseTextures.Length);
    } while (i == dont);
    return i;
  }

	// Update is called once per frame
  public void Update () {
    UpdateDistanceEffectItems();
    paperChangeT += Time.deltaTime;
    // At three per second, noiseLerp passes 1 about every third of a second. The old _Noise2 then
    // becomes _Noise1, and a different random index becomes _Noise2.
    noiseLerp += Time.deltaTime * 3;

    if (noiseLerp > 1) {
      noiseLerp = 0;
      noise1 = noise2;
      noise2 = RandomNoiseTextureIndex(noise1);

      postShader.SetTexture("_Noise1", noiseTextures[noise1]);
      postShader.SetTexture("_Noise2", noiseTextures[noise2]);
    }



    // At most one swap happens per frame, and the leftover time is kept. For example, paperChangeT
    // at 0.1 plus a 0.05 s frame reaches 0.15, swaps, and keeps 0.025.
    if (paperChangeT > 0.125f) {
      postShader.SetTexture("_WoodBlockPrint", randomPaperTexture());
      setRandomPaperOrientation();
      paperChangeT -= 0.125f;
    }
    
    postShader.SetFloat("noiseLerp", noiseLerp);
  }


  /// <summary>
  /// flashCurve is sampled at the current progress and set as a global shader float, not a material
  /// property, before blitting through flashMat.
  /// </summary>
  void Flash(RenderTexture src, RenderTexture dest) {
  	Shader.SetGlobalFloat("flashTime", flashCurve.Evaluate(flashT));
  	Graphics.Blit(src, dest, flashMat);
  }
   
  /// <summary>
  /// Runs src → distanceEffectMat → (flash) → postShader → dest. Each temporary is shaped like src
  /// and is released before returning.
  /// </summary>
  public void OnRenderImage(RenderTexture src, RenderTexture dest) {
  	RenderTexture distributionTemp = RenderTexture.GetTemporary(src.descriptor);
  	Matrix4x4 inverse = Camera.main.projectionMatrix.inverse;
  	Matrix4x4 worldTransform = Camera.main.cameraToWorldMatrix;
  	distanceEffectMat.SetMatrix("_InverseProjection", inverse);
  	distanceEffectMat.SetMatrix("_CameraWorldTransform", worldTransform);
  	SetDistanceEffectUniforms();
  	Graphics.Blit(src, distributionTemp, distanceEffectMat);
  	if (startFlash) {
  		// flashT advances before the flash draws. Once it passes 1, the flash stops and resets, so
  		// StartFlash can trigger another.
  		flashT += Time.deltaTime / flashDuration;
  		RenderTexture flashTemp = RenderTexture.GetTemporary(src.descriptor);
  		Flash(distributionTemp, flashTemp);
  		// The flash result is copied back so the final pass always reads distributionTemp.
  		Graphics.Blit(flashTemp, distributionTemp);
  		RenderTexture.ReleaseTemporary(flashTemp);
  		if (flashT > 1) {
  			startFlash = false;
  			flashT = 0;
  		}
  	}
    Graphics.Blit(distributionTemp, dest, postShader);
    RenderTexture.ReleaseTemporary(distributionTemp);
  }

  /// <summary>
  /// Calling this during a running flash does not restart it; flashT keeps counting.
  /// </summary>
  public void StartFlash() {
  	startFlash = true;
  }

  /// <summary>
  /// Emitters past the cap are dropped, not queued. Each starts at age 0 and expires one second
  /// later.
  /// </summary>
  public void AddDistanceEmitter(Vector4 origin) {
  	if (dei.times.Count < MAX_COUNT_DISTROBUTION) {
  		dei.origins.Add(origin);
  		dei.times.Add(0);
  	}
  }

  /// <summary>
  /// Needs a Skybox on this GameObject. The band ends are fixed at 0.3 and 0.6.
  /// </summary>
  public void SetSkyColor(Color bottom, Color mid, Color top) {
    Material m = gameObject.GetComponent<Skybox>().material;
    m.SetColor("_BottomColor", bottom);
    m.SetColor("_MidColor", mid);
    m.SetColor("_TopColor", top);
    m.SetFloat("_BottomEnd", .3f);
    m.SetFloat("_MidEnd",.6f);
  }

  /// <summary>
  /// t = 0 gives noMansLandColor for all three bands, t = 1 gives the given colors, and t = 0.5
  /// lies halfway. Color.Lerp clamps t to 0..1.
  /// </summary>
  public void SetSkyColorFromNoMans(Color bottom, Color mid, Color top, float t) {
  	Color cbottom = Color.Lerp(noMansLandColor, bottom, t);
  	Color cmid = Color.Lerp(noMansLandColor, mid, t);
  	Color ctop = Color.Lerp(noMansLandColor, top, t);
  	SetSkyColor(cbottom, cmid, ctop);
  }

  public Color[] ReturnSkyColorFromNoMans(Color bottom, Color mid, Color top, float t) {
  	Color cbottom = Color.Lerp(noMansLandColor, bottom, t);
  	Color cmid = Color.Lerp(noMansLandColor, mid, t);
  	Color ctop = Color.Lerp(noMansLandColor, top, t);

  	return new Color[3]{cbottom, cmid, ctop};

  }

  /// <summary>
  /// Needs at least three colors in bottom, mid, top order, and a Skybox on this GameObject.
  /// </summary>
  public bool IsCurrentSkyColor(Color[] threeElemColorArray) {
    Material m = gameObject.GetComponent<Skybox>().material;
    bool equal = true;
    equal &= threeElemColorArray[0] == m.GetColor("_BottomColor");
    equal &= threeElemColorArray[1] == m.GetColor("_MidColor");
    equal &= threeElemColorArray[2] == m.GetColor("_TopColor");
    return equal;
  }



  
  private class DistanceEffectItems {

  	public List<Vector4> origins;
  	public List<float> times;

  	public DistanceEffectItems() {
  		origins = new List<Vector4>();
  		times = new List<float>();
  	}

  	/// <summary>
  	/// Treats the emitter as a sphere whose radius grows by 70 units per second of age, using only
  	/// the xyz of its origin. Planes are checked in order: a sphere wholly behind one is culled,
  	/// but the first plane it straddles ends the check as visible. At age 0.5 (r = 35), d = -40
  	/// culls and d = 10 accepts.
  	/// </summary>
  	public bool Visible(int indexOf, Plane[] frustum) {
  		Vector4 p = origins[indexOf];
  		float r = times[indexOf] * 70;
  		for (int i = 0; i < frustum.Length; i++) {
  			float d = frustum[i].GetDistanceToPoint(p);
  			if (d < -r) return false;
  			if (d < r) return true;
  		}
  		return true;
  	} 
  }


}
