/*
 * Plays a rejection cutscene and keeps flight control off until it nearly ends. Reject disables
 * Flight, sets waiting and starts the director; Update re-enables Flight once this object's
 * director is within 0.1 s of its duration.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using FMODUnity;
using FMOD.Studio;

public class Rejections : MonoBehaviour
{
    public GameObject bird;
    public GameObject rejectcam;
    public GameObject reject;
    public PlayableDirector rejection;
    public TimelineAsset timeline;
    AnimationTrack track;
    bool waiting = false;
    Flight flight;

    // Start is called before the first frame update
    void Start()
    {
        flight = FindObjectOfType<Flight>();
        waiting = true;
    }

    // Update is called once per frame
    void Update()
    {
        PlayableDirector dir = GetComponent<PlayableDirector>();
        if(waiting && dir.time + dir.initialTime >= dir.duration - .1)
        {
            flight.enabled = true;
            waiting = false;
        }
        
    }

    public void Reject()
    {
        flight.enabled = false;
        waiting = true;
        // Root track 2 of the timeline is cast to an animation track and offset to the bird's
        // current position and rotation.
        track = timeline.GetRootTrack(2) as AnimationTrack;
        rejectcam.transform.position = reject.transform.position;
        track.position = bird.transform.position;
        track.rotation = bird.transform.rotation;
        rejection.Play();
        RuntimeManager.PlayOneShot("event:/Tori Chirp Sound Library", transform.position);
    }
    
}
