/*
 * Runs one island's puzzle progression and the poem that rewards it. Each frame Update tests the
 * Poop condition for the current stage against the aura array and, once it holds, activates that
 * stage's major aura. MajorAuraSolved then advances currentStage, and OnNextStage updates the sky
 * blend and per-stage object visibility and starts the DisplayPoem coroutine. poemShowing is
 * shared by DisplayPoem and Update, so no new major aura starts while the poem plays. Awake
 * applies stage 0 visibility, Start builds the parsers and poem text lines, and the trigger
 * callbacks switch the sky between this island's colours and the no-man's-land colour.
 */
using FMODUnity;
using FMOD.Studio;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IslandProgression : MonoBehaviour
{

    /// <summary>
    /// Haiku means three poem lines, conditions and major auras, and Tanka means five; Start
    /// derives poemLines from it.
    /// </summary>
    public enum PoemType
    {
        Haiku, Tanka
    }
    public PoemType poemType;
    [Header("Poem")]
    public string poemLine1;
    public string poemLine2;
    public string poemLine3;
    public string poemLine4;
    public string poemLine5;
    private int poemLines;
    public Text poemLinePrefab;
    private Text[] poem;
    private Canvas poemCanvas;
    private Image poemBG;
    /// <summary>
    /// Resting opacity of the poem background on a 0–255 scale; DisplayPoem divides it by 255, so
    /// 197 gives about 0.773.
    /// </summary>
    private float poemBGalpha = 197; // range from 0 - 255

    private bool poemShowing;
    [Header("Arrays")]
    public Aura[] auras;
    public ProgressionObject[] pObjects;

    private Poop[] parsers;
    [Header("Progression Rules")]
    public string condition1;
    public string condition2;
    public string condition3;
    public string condition4;
    public string condition5;

    [Header("Major Auras")]
    public Aura major1;
    public Aura major2;
    public Aura major3;
    public Aura major4;
    public Aura major5;

    /// <summary>
    /// Stage number of the major aura already activated, or 0 when none is pending; it keeps Update
    /// from activating the same aura again on every frame.
    /// </summary>
    private int currentMajorAuraActive = 0;
    [Header("Sky Colors")]
    public Color baseColor;
    public Color islandSkyColorBottom;
    public Color islandSkyColorMid;
    public Color islandSkyColorTop;
    /// <summary>
    /// Sky blend passed to SetSkyColorFromNoMans once stage N is reached; stage 0 uses 0.
    /// </summary>
    [Range(0, 1)]
    public float stage1Color;
    [Range(0, 1)]
    public float stage2Color;
    [Range(0, 1)]
    public float stage3Color;
    [Range(0, 1)]
    public float stage4Color;
    [Range(0, 1)]
    public float stage5Color;

    /// <summary>
    /// Count of major auras solved so far: it indexes parsers for the next condition and sets how
    /// many poem lines DisplayPoem shows.
    /// </summary>
    public int currentStage;
    // Start is called before the first frame update
    public void Start()
    {
        currentMajorAuraActive = 0;
        poemCanvas = GameObject.Find("Poem Canvas").GetComponent<Canvas>();
        poemBG = poemCanvas.GetComponentInChildren<Image>();
        switch (poemType)
        {
            case PoemType.Haiku:
                poemLines = 3;
                break;
            case PoemType.Tanka:
                poemLines = 5;
                break;
            default:
                print("Must set the type of an island");
                break;
        }
        // The first three parsers and text lines are filled unconditionally, so Start relies on
        // poemType being Haiku or Tanka.
        parsers = new Poop[poemLines];
        parsers[0] = new Poop(condition1);
        parsers[1] = new Poop(condition2);
        parsers[2] = new Poop(condition3);
        if (poemType == PoemType.Tanka)
        {
            parsers[3] = new Poop(condition4);
            parsers[4] = new Poop(condition5);
        }
        poem = new Text[poemLines];
        int lineSpacing = 150;
        // Centres the lines on the canvas: a haiku gets topOffset 150 with lines at y 150, 0 and
        // -150, and a tanka gets 300 with lines at 300, 150, 0, -150 and -300.
        int topOffset = lineSpacing / 2 * (poemLines - 1);
        for (int i = 0; i < poemLines; i++)
        {
            poem[i] = Instantiate(poemLinePrefab);
            // Assigning parent keeps the world scale, so localScale is reset to 1 after the line
            // is placed relative to the canvas.
            poem[i].transform.parent = poemCanvas.transform;
            poem[i].transform.localPosition = new Vector3(0, topOffset - lineSpacing * i);
            poem[i].transform.localScale = Vector3.one;
        }
        poem[0].text = poemLine1;
        poem[1].text = poemLine2;
        poem[2].text = poemLine3;
        if (poemType == PoemType.Tanka)
        {
            poem[3].text = poemLine4;
            poem[4].text = poemLine5;
        }
        // Major auras start off and are only activated through ActivateMajorAura; a haiku leaves
        // major4 and major5 as they are.
        major1.gameObject.SetActive(false);
        major2.gameObject.SetActive(false);
        major3.gameObject.SetActive(false);
        if (poemLines == 5)
        {
            major4.gameObject.SetActive(false);
            major5.gameObject.SetActive(false);
        }
        Camera.main.GetComponent<ScreenShaderDispatch>().SetSkyColorFromNoMans(islandSkyColorBottom, islandSkyColorMid, islandSkyColorTop, 1f);
    }
    /// <summary>
    /// Unity runs Awake before Start, so stage 0 visibility is applied before the first Start and
    /// Update.
    /// </summary>
    public void Awake()
    {
        pObjects = GetComponentsInChildren<ProgressionObject>();
        SetProgressionObjectVisibility(0);
    }
    void ActivateMajorAura(int stage)
    {
        switch (stage)
        {
            case 1:
                major1.Activate(this, stage);
                break;
            case 2:
                major2.Activate(this, stage);
                break;
            case 3:
                major3.Activate(this, stage);
                break;
            case 4:
                major4.Activate(this, stage);
                break;
            case 5:
                major5.Activate(this, stage);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Pre-increment passes the new stage to OnNextStage, e.g. solving the first major aura moves 0
    /// to 1; resetting currentMajorAuraActive lets Update activate the next aura once its condition
    /// holds.
    /// </summary>
    public void MajorAuraSolved(int stage)
    {
        OnNextStage(++currentStage);
        currentMajorAuraActive = 0;
    }
    // Update is called once per frame
    public void Update()
    {
        // With currentStage 0 and no poem playing, parsers[0] (condition1) is tested; when it
        // holds, currentMajorAuraActive becomes 1 and major1 is activated, and the != check stops
        // a repeat on later frames. Once currentStage reaches poemLines, no condition is tested.
        if (!poemShowing && currentStage < poemLines && currentMajorAuraActive != currentStage + 1 &&
            parsers[currentStage].Satisfied(auras))
        {
            currentMajorAuraActive = currentStage + 1;
            ActivateMajorAura(currentStage + 1);
        }
    }
    // Toggle what is visible on each progression depending on what stage it is at
    void SetProgressionObjectVisibility(int stage)
    {
        // Each object is switched on or off by its flag for this stage; null entries are skipped,
        // and a stage outside 0–5 changes nothing.
        switch (stage)
        {
            case 0:
                foreach (ProgressionObject obj in pObjects)
                {
                    if (obj != null)
                    {
                        obj.gameObject.SetActive(obj.activeStage0);
                    }
                }
                break;
            case 1:
                foreach (ProgressionObject obj in pObjects)
                {
                    if (obj != null)
                    {
                        obj.gameObject.SetActive(obj.activeStage1);
                    }
                }
                break;
            case 2:
                foreach (ProgressionObject obj in pObjects)
                {
                    if (obj != null)
                    {
                        obj.gameObject.SetActive(obj.activeStage2);
                    }
                }
                break;
            case 3:
                foreach (ProgressionObject obj in pObjects)
                {
                    if (obj != null)
                    {
                        obj.gameObject.SetActive(obj.activeStage3);
                    }
                }
                break;
            case 4:
                foreach (ProgressionObject obj in pObjects)
                {
                    if (obj != null)
                    {
                        obj.gameObject.SetActive(obj.activeStage4);
                    }
                }
                break;
            case 5:
                foreach (ProgressionObject obj in pObjects)
                {
                    if (obj != null)
                    {
                        obj.gameObject.SetActive(obj.activeStage5);
                    }
                }
                break;
            default:
                break;
        }
    }
    // When the aura is solved call this function
    void OnNextStage(int newStage)
    {
        float transitionStateIslandSky;
        // Sky blend for the new stage, 0 for stage 0 or anything past 5; OnTriggerEnter uses the
        // same mapping.
        switch (newStage)
        {
            case 0:
                transitionStateIslandSky = 0;
                break;
            case 1:
                transitionStateIslandSky = stage1Color;
                break;
            case 2:
                transitionStateIslandSky = stage2Color;
                break;
            case 3:
                transitionStateIslandSky = stage3Color;
                break;
            case 4:
                transitionStateIslandSky = stage4Color;
                break;
            case 5:
                transitionStateIslandSky = stage5Color;
                break;
            default:
                transitionStateIslandSky = 0;
                break;
        }
        // here is where you should change the color
        Camera.main.GetComponent<ScreenShaderDispatch>().SetSkyColorFromNoMans(islandSkyColorBottom, islandSkyColorMid, islandSkyColorTop, transitionStateIslandSky);
        SetProgressionObjectVisibility(newStage);
        StartCoroutine(DisplayPoem());
    }

    /// <summary>
    /// Four phases: the background fades in, eases back to its resting opacity, the first
    /// currentStage lines fade in one at a time, then the lines and background fade out together.
    /// currentStage is already incremented here, so solving stage 2 shows two lines.
    /// </summary>
    public IEnumerator DisplayPoem()
    {
        print("Poem Displayed");
        poemShowing = true;
        float timeToWhite = 0.75f;
        bool atWhite = false;
        float t = 0;
        while (!atWhite)
        {
            // Clamping with Min makes t land exactly on timeToWhite, so the equality test ends the
            // loop even when deltaTime overshoots.
            t = Mathf.Min(t + Time.deltaTime, timeToWhite);
            if (t == timeToWhite)
            {
                atWhite = true;
            }
            // Exponential ease-out, alpha = 1 - 2^(-10·t/0.75): about 0.5 at t 0.075 s and about
            // 0.999 at the end.
            poemBG.color = new Color(poemBG.color.r, poemBG.color.g, poemBG.color.b, -Mathf.Pow(2, -10 * (t / timeToWhite)) + 1);
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        float timeToTarget = 1f;
        bool atTarget = false;
        t = 0;
        // How far the background drops from opaque: 1 - 197/255 ≈ 0.227, so this phase ends near
        // 0.773.
        float alphaDif = 1 - (poemBGalpha / 255);
        while (!atTarget)
        {
            t = Mathf.Min(t + Time.deltaTime, timeToTarget);
            if (t == timeToTarget)
            {
                atTarget = true;
            }
            poemBG.color = new Color(poemBG.color.r, poemBG.color.g, poemBG.color.b, 1 - alphaDif * (-Mathf.Pow(2, -10 * (t / timeToTarget)) + 1));
            yield return null;
        }
        yield return new WaitForSeconds(.25f);
        float timePerLine = 1.0f;
        for (int i = 0; i < currentStage; i++)
        {
            t = 0;
            while (t != timePerLine)
            {
                t = Mathf.Min(t + Time.deltaTime, timePerLine);
                // Cosine ease from 0 to 1: at t 0.5 s, -0.5·(cos(π/2) - 1) = 0.5.
                poem[i].color = new Color(poem[i].color.r, poem[i].color.g, poem[i].color.b, -0.5f * (Mathf.Cos(Mathf.PI * (t / (timePerLine))) - 1));
                yield return null;
            }
        }
        float pausePerLine = 1;
        // Holds the finished poem for one second per visible line, e.g. 3 s after the third stage.
        yield return new WaitForSeconds(pausePerLine * currentStage);
        float timeToFadeOut = 1;
        t = 0;
        // Lines follow the inverse cosine curve from 1 down to 0, while the background starts at
        // its resting alpha of about 0.773 and has the same rising curve subtracted.
        while (t != timeToFadeOut)
        {
            t = Mathf.Min(t + Time.deltaTime, timeToFadeOut);
            for (int i = 0; i < currentStage; i++)
            {
                poem[i].color = new Color(poem[i].color.r, poem[i].color.g, poem[i].color.b, 1 - (-0.5f * (Mathf.Cos(Mathf.PI * (t / (timeToFadeOut))) - 1)));
            }
            poemBG.color = new Color(poemBG.color.r, poemBG.color.g, poemBG.color.b, (poemBGalpha / 255) - (-0.5f * (Mathf.Cos(Mathf.PI * (t / (timeToFadeOut))) - 1)));
            yield return null;
        }
        // Clearing the flag lets Update test the next stage's condition again.
        poemShowing = false;
    }
    void OnTriggerEnter(Collider other)
    {
        // On entry the sky takes this island's colours at the blend for the stage already reached,
        // so the player returns to the progress they made.
        if (other.CompareTag("Player"))
        {
            float transitionStateIslandSky;
            switch (currentStage)
            {
                case 0:
                    transitionStateIslandSky = 0;
                    break;
                case 1:
                    transitionStateIslandSky = stage1Color;
                    break;
                case 2:
                    transitionStateIslandSky = stage2Color;
                    break;
                case 3:
                    transitionStateIslandSky = stage3Color;
                    break;
                case 4:
                    transitionStateIslandSky = stage4Color;
                    break;
                case 5:
                    transitionStateIslandSky = stage5Color;
                    break;
                default:
                    transitionStateIslandSky = 0;
                    break;
            }
            ScreenShaderDispatch screenShader = Camera.main.GetComponent<ScreenShaderDispatch>();

            // Don't change the sky color if we're in this island's transition, otherwise it looks weird
            if (!screenShader.IsCurrentSkyColor(screenShader.ReturnSkyColorFromNoMans(islandSkyColorBottom, islandSkyColorMid, islandSkyColorTop, transitionStateIslandSky)))
            {
                screenShader.SetSkyColorFromNoMans(islandSkyColorBottom, islandSkyColorMid, islandSkyColorTop, transitionStateIslandSky);
            }
        }
    }
    void OnTriggerExit(Collider other)
    {
        // Leaving the island puts all three sky bands back to the screen shader's no-man's-land
        // colour.
        if (other.CompareTag("Player"))
        {
            ScreenShaderDispatch screenShader = Camera.main.GetComponent<ScreenShaderDispatch>();
            screenShader.SetSkyColor(screenShader.noMansLandColor, screenShader.noMansLandColor, screenShader.noMansLandColor);
        }
    }
}
