/*
 * Plays a sound event at this object over and over with random pauses, each time also playing a
 * child particle system, if any, and briefly growing. Start sets the shortest pause to the event's
 * length, so a repeat never starts before the previous one's length has passed; StartSinging
 * begins the loop. Update eases the scale toward targetScale, which ScaleUpThenDown raises by 20%
 * for 0.2 s.
 */
using UnityEngine;
using System.Collections;

public class Singer : MonoBehaviour {

	[FMODUnity.EventRef]
	public string SoundEvent;
	private ParticleSystem singparticles;
	public float speed;
	Vector3 targetScale;
	Vector3 baseScale;

	public float waitSecondsMin;
	public float waitSecondsMax = 10;

	void Start() {
		
		baseScale = transform.localScale;
		transform.localScale = baseScale;
		targetScale = baseScale;
		singparticles = GetComponentInChildren<ParticleSystem>();
		
		FMOD.Studio.EventDescription eventDescription = FMODUnity.RuntimeManager.GetEventDescription(SoundEvent);
		int eventLength;
		eventDescription.getLength(out eventLength);
		
		// FMOD reports the length in milliseconds, so 2500 becomes 2.5 s.
		waitSecondsMin = eventLength / 1000f;

	}

	public void StartSinging() {
		IEnumerator coroutine = WaitRandomThenPlaySound(waitSecondsMin,waitSecondsMax);
		StartCoroutine(coroutine);

	}

	IEnumerator WaitRandomThenPlaySound(float minSeconds, float maxSeconds) {
		// The delay is drawn between minSeconds and maxSeconds.
		yield return new WaitForSeconds(Random.Range(minSeconds, maxSeconds));
		FMODUnity.RuntimeManager.PlayOneShot(SoundEvent, transform.position);
		if(singparticles!=null)
		{
			singparticles.Play();
		}
		
		IEnumerator coroutine = ScaleUpThenDown();
		StartCoroutine(coroutine);

		// Each pass schedules the next, so calling StartSinging again starts a second, independent
		// loop.
		IEnumerator waitAgain = WaitRandomThenPlaySound(minSeconds, maxSeconds);
		StartCoroutine(waitAgain);
	}

	IEnumerator ScaleUpThenDown() {
		targetScale = baseScale * 1.2f;
		yield return new WaitForSeconds(0.2f);
		targetScale = baseScale;
		
	}

	void Update() {
		transform.localScale = Vector3.Lerp(transform.localScale, targetScale, speed * Time.deltaTime);
	}

	public void OnDestroy() {
		StopCoroutine("ScaleUpThenDown");
		StopCoroutine("WaitRandomThenPlaySound");
	}

}
