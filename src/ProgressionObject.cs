/*
 * Flags that say whether this object is active at each island stage, 0 to 5.
 */
using UnityEngine;

public class ProgressionObject : MonoBehaviour
{
    public bool activeStage0;
    public bool activeStage1;
    public bool activeStage2;
    public bool activeStage3;
    public bool activeStage4;
    public bool activeStage5;
}
