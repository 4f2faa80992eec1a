/*
 * Tracks whether this object is inside a trigger tagged "Water" and, each frame, starts an FMOD
 * event while inside and stops it with fade-out once outside.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class EnvironmentCheck : MonoBehaviour
{
	bool overWater;

	[EventRef]
	public string WaterSound;
	FMOD.Studio.EventInstance waterSound;

	private void Start()
	{
		overWater = false;
		// One instance is created here and reused by every Update call.
		waterSound = RuntimeManager.CreateInstance(WaterSound);
	}

	private void Update()
	{
		PLAYBACK_STATE playbackState = new PLAYBACK_STATE();
		waterSound.getPlaybackState(ref playbackState);

		if (overWater)
		{
			print("You are flying over water");

			// Starting only from STOPPED keeps the event from restarting every frame while over
			// water.
			if (playbackState == PLAYBACK_STATE.STOPPED)
			{
				waterSound.start();
			}
		}
		else
			if (playbackState != PLAYBACK_STATE.STOPPED)
				waterSound.stop(STOP_MODE.ALLOWFADEOUT);
	}

	private void OnTriggerEnter(Collider other)
	{

		if (other.tag == "Water")
		{
			if (overWater == false)
			{
				overWater = true;
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{

		if (other.tag == "Water")
		{
			if (overWater == true)
			{
				overWater = false;
			}
		}
	}
}
