using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Looks up an orb effect by an object name, ignoring everything from the first space onward.
/// </summary>
public class OrbTable : Dictionary<string, ParticleSystem>
{
    public GameObject Get(string fullName)
    {
        ParticleSystem orb;
        int i = 0; // the length of the obj name it has to be before " (clone)"
        // The name must contain a space, or the index runs past the end and throws.
        while (fullName[i] != ' ')
        {
            i++;
        }
        if (TryGetValue(fullName.Substring(0, i), out orb))
        {
            return orb.gameObject;
        }
        else return null;
    }
}
