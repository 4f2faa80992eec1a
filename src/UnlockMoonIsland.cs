/*
 * Activates moonIsland when DoEvent is called, for example by the message ToriRock sends.
 */
using FMODUnity;
using UnityEngine;

public class UnlockMoonIsland : MonoBehaviour, SuccessEvent {
  public GameObject moonIsland;

  public void Start() {

  }

  public void DoEvent() {
    moonIsland.SetActive(true);
  }
}
