/*
 * The player collects this object by right-clicking inside its trigger, which plays a white flash
 * on the poem canvas background and then removes the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Regalia : MonoBehaviour
{
    private bool collected = false;

    private Canvas poemCanvas;
    private Image poemBG;

    public void Start()
    {
        poemCanvas = GameObject.Find("Poem Canvas").GetComponent<Canvas>();
        poemBG = poemCanvas.GetComponentInChildren<Image>();
    }

    public void OnTriggerStay(Collider other)
    {
        if (!collected && other.CompareTag("Player"))
        {
            if (Input.GetMouseButtonDown(1))
            {
                StartCoroutine(Collected());
            }
        }
    }

    public IEnumerator Collected()
    {
        // Set first so OnTriggerStay cannot start a second coroutine on later frames.
        collected = true;
        float timeToWhite = 0.75f;
        bool atWhite = false;
        float t = 0;
        while (!atWhite)
        {
            t = Mathf.Min(t + Time.deltaTime, timeToWhite);
            if (t == timeToWhite)
            {
                atWhite = true;
            }
            // Exponential ease-out, as in the island poem: alpha reaches about 0.999 after 0.75 s.
            poemBG.color = new Color(poemBG.color.r, poemBG.color.g, poemBG.color.b, -Mathf.Pow(2, -10 * (t / timeToWhite)) + 1);
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        // The mesh is hidden while the screen is white, then the background fades out over 3 s
        // with a cosine ease before the object is destroyed.
        GetComponent<MeshRenderer>().enabled = false;
        float timeToFadeOut = 3;
        t = 0;
        while (t != timeToFadeOut)
        {
            t = Mathf.Min(t + Time.deltaTime, timeToFadeOut);
            poemBG.color = new Color(poemBG.color.r, poemBG.color.g, poemBG.color.b, 1 - (-0.5f * (Mathf.Cos(Mathf.PI * (t / (timeToFadeOut))) - 1)));
            yield return null;
        }
        Destroy(this.gameObject);
    }
}
