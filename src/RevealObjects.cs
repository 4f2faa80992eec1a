/*
 * DoEvent switches objectToReveal on, whatever arguments it receives.
 */
using UnityEngine;

public class RevealObjects : MonoBehaviour
{

    public GameObject objectToReveal;

    private void Start()
    {

    }

    private void DoEvent(params object[] args)
    {
        objectToReveal.SetActive(true);
    }
}
