/*
 * A component whose Start is empty, so it does nothing on its own.
 */
using UnityEngine;

public class StartDark : MonoBehaviour
{
    void Start()
    {
        
    }
}
