/*
 * Fades in a set of objects as the Flight bird nears this aura, and lets the player solve the aura
 * with a right click inside a set distance. Start caches every renderer under the effected objects
 * and sets their material alpha to 0. Each unsolved frame, Update sets the alpha from the bird's
 * distance and drives the prompt, head-feather colour and Animator flags while the bird is within
 * clickableRadius. A right click there marks the aura solved, fires effects and singers, and
 * reports to the IslandProgression set by Activate. Finish then makes every cached material opaque
 * and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using FMODUnity;

public class Aura : MonoBehaviour
{
    private Animator torianim;
    private GameObject hf;
    private GameObject tori;
    /// <summary>
    /// Head-feather colour while the bird is within clickableRadius; torired is put back only when
    /// the aura is solved, not when the bird leaves.
    /// </summary>
    public Color32 toriwhite = new Color32(255, 255, 255, 1);
    public Color32 torired = new Color32(204, 0, 0, 1);
    /// <summary>
    /// Their renderers fade with the bird's distance and they are told to sing on solve; OnEnable
    /// reactivates each of them whenever this aura is enabled.
    /// </summary>
    public GameObject[] effected;

    /// <summary>
    /// Measured from the bird's position, separate from the fade range, which uses
    /// transform.localScale.x.
    /// </summary>
    public float clickableRadius;
    private SuccessEvent successEvent;

	public Vector3 tmpMousePosition;
	private Vector3 MousePosition;

    private Renderer hfRend;
	private Flight bird;
	public bool solved;

	private bool animating;
	private bool clickSignUp;

	private List<SkinnedMeshRenderer> sr;
	private List<MeshRenderer> mr;

	[EventRef]
	public string SuccessSound;

	public bool Solved()
	{
		return solved;
	}

	public bool inside;

	private void OnDrawGizmos ()
	{
	
		// Draws the fade range used in Update (localScale.x), not clickableRadius.
		Gizmos.DrawWireSphere (this.transform.position, this.transform.localScale.x);
	}

	private void OnEnable()
	{
        foreach (GameObject obj in effected)
        {
            obj.SetActive(true);
        }
	}

	/// <summary>
	/// Set only by Activate; if the aura is enabled any other way it stays null and solving reports
	/// nothing.
	/// </summary>
	private IslandProgression progressionTracker;
	private int trackingStage;

	// Use this for initialization
	void Start ()
	{
       
		hf = GameObject.Find("Head_Feather");
		hfRend = hf.GetComponent(typeof(SkinnedMeshRenderer)) as Renderer;
        
		tori = GameObject.Find("tori_rigged_temp");
		torianim = tori.GetComponent(typeof(Animator)) as Animator;

		bird = GameObject.FindObjectOfType<Flight>();

		successEvent = GetComponent<SuccessEvent>();

		solved = false;
		animating = false;
		clickSignUp = false;

		sr = new List<SkinnedMeshRenderer>();
		mr = new List<MeshRenderer>();



        // rend.materials gives this renderer its own material copies, so the alpha changes here
        // and in Update do not touch shared materials.
        foreach (GameObject obj in effected)
        {
            var childRs = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
			var meshRs = obj.GetComponentsInChildren<MeshRenderer>();

            foreach (SkinnedMeshRenderer rend in childRs)
			 {
				foreach (Material mat in rend.materials)
				{
					Color c = mat.color;
					c.a = 0;

					mat.color = c;

				}

				sr.Add(rend);
			}

			foreach(MeshRenderer rend in meshRs)
			{
				foreach (Material mat in rend.materials) 
				{
					Color c = mat.color;
					c.a = 0;

					mat.color = c;
				}
                mr.Add(rend);
			}


        

        }
		print("My name is " + this.gameObject.name + " and I just made all of my children invisible");
	}

	private IEnumerator ClickWait()
	{
		float time = 0;
		while (!solved && time < 3f)
		{
			time += Time.deltaTime;
			yield return null;
		}


		bird.rightClickPrompt.SetActive(false);
		clickSignUp = false;
		torianim.SetBool("ReadyToGrab", false);
		torianim.SetBool("Grabbed", false);
		
		hfRend.material.color = torired;
		bird.UpdateColor(0f);


	}

	private IEnumerator SolveAnimation()
	{

		PlayableDirector director = GetComponent<PlayableDirector>();
		
		director.Play();

		yield return new WaitForSeconds(2f);
	}

	private IEnumerator BirdReturnToRed()
	{
		float t = 0f;

		while(t < .5f)
		{
			t += Time.deltaTime;
			bird.UpdateColor(t);
			yield return null;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Once solved nothing runs; the object is also disabled and destroyed on the solving
		// frame.
		if (!solved)
		{
            //I WAS GOING TO USE MOUSE POSITION RELATIVE TO SCREEN
            // BUT THAT DOESN'T WORK BECAUSE YOU CAN'T GO BEHIND THINGS
            // SO I'VE SWITCHED TO DISTANCE FROM BIRD.

            float dist = Vector3.Distance(bird.transform.position, this.transform.position);
        

			// Every frame inside the radius re-sets the prompt, colours and Animator flags;
			// leaving only clears inside, so the rest keep their last values.
			if ( dist < clickableRadius)
			{
				inside = true;
				bird.rightClickPrompt.SetActive(true);
				
				

				hfRend.material.color = toriwhite;
				bird.UpdateColor(1f);
				torianim.SetBool("ReadyToGrab", true);
				torianim.SetBool("Grabbed", true);
				clickSignUp = true;

				// In tutorial mode the bird is frozen as soon as it reaches the radius, until the
				// click below unfreezes it.
				if (bird.tutorial)
				{
					bird.freeze = true;	
				}



				// Right mouse button, true only on the frame it is pressed.
				if (Input.GetMouseButtonDown(1))
				{
					
                    Camera.main.GetComponent<ScreenShaderDispatch>().StartFlash();
					RuntimeManager.PlayOneShot(SuccessSound, this.transform.position);

					
					bird.rightClickPrompt.SetActive(false);


					if(successEvent != null)
					{
						successEvent.DoEvent();
					}
					
					hfRend.material.color = torired;
					bird.UpdateColor(0f);
					torianim.SetBool("ReadyToGrab", false);
					torianim.SetBool("Grabbed", false);

	

					if (bird.tutorial)
					{
						bird.tutorial = false;
						bird.freeze = false;
						bird.tutorial = false;
						bird.OnFinishTutorial();
					}
					
					solved = true;

                    
                    foreach (GameObject obj in effected)
                    {
						obj.SendMessage("StartSinging", null, SendMessageOptions.DontRequireReceiver);
						Singer[] singers = obj.GetComponentsInChildren<Singer>();
						foreach (Singer singer in singers)
						{
							// Inactive singers are skipped, and so is obj's own, which the message has reached.
							if (singer.gameObject.activeInHierarchy && singer.gameObject != obj)
							{
								singer.StartSinging();
							}
						}
                    }

					bird.Chirp();

					if (progressionTracker != null)
					{
						progressionTracker.MajorAuraSolved(trackingStage);
					}


					// Destroy is deferred to the end of the frame, so SetActive(false) is what
					// stops this frame's state from lingering visibly.
					Finish();
					gameObject.SetActive(false);

				}
			}
			else
			{
				inside = false;
			}

            float auraScale = transform.localScale.x;
            // The bird at distance 4 from an aura of scale 10 gives alpha 0.6; at 10 or more it is
            // 0, at 0 it is 1.
            float alpha = 1f - Mathf.Min(1f, dist / auraScale);
            foreach (SkinnedMeshRenderer rend in sr)
            {
                foreach (Material mat in rend.materials)
                {
                    Color c = mat.color;
                    c.a = alpha;

                    mat.color = c;
                }
            }

            foreach (MeshRenderer rend in mr)
            {
                foreach (Material mat in rend.materials)
                {
                    Color c = mat.color;
                    c.a = alpha;

                    mat.color = c;
                }
            }
			
		}
	}

	private void Finish()
	{
        print("FINISH");
		StopCoroutine("ClickWait");
		StopCoroutine("SolveAnimation");
		StopCoroutine("BirdReturnToRed");

		foreach (SkinnedMeshRenderer rend in sr)
		{
			foreach (Material mat in rend.materials)
			{
				Color c = mat.color;
				c.a = 1f;

				mat.color = c;
				// Locks the faded objects at full opacity with the Opaque mode so they stay solid
				// after the aura is gone.
				StandardShaderUtils.ChangeRenderMode(mat, StandardShaderUtils.BlendMode.Opaque);
			}
		}

		foreach (MeshRenderer rend in mr)
		{
			foreach (Material mat in rend.materials)
			{
				Color c = mat.color;
				c.a = 1f;

				mat.color = c;
				StandardShaderUtils.ChangeRenderMode(mat, StandardShaderUtils.BlendMode.Opaque);
			}
		}

        bird.rightClickPrompt.SetActive(false);
        clickSignUp = false;
        hfRend.material.color = torired;
		bird.UpdateColor(0f);
		Destroy(this.gameObject);
        
	}
	public bool IsSolved()
	{
		return solved;
	}

	/// <summary>
	/// The stage is handed back unchanged in MajorAuraSolved. Enabling runs OnEnable, which
	/// activates the effected objects; on a first enable Start then runs and makes them invisible.
	/// </summary>
	public void Activate(IslandProgression ip, int stage)
	{
		this.progressionTracker = ip;
		this.trackingStage = stage;
		this.gameObject.SetActive(true);

		print(this.gameObject.name + " has been activated");
	}
}
