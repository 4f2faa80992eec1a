/*
 * Polls a set of auras each frame and activates the listed islands once all of them report solved.
 */
using UnityEngine;

public class UnlockIslands : MonoBehaviour
{
    public Aura[] aurasOnIsland;
    public GameObject[] islands;
    
    private bool[] aurasSolved;
    
    void Start()
    {
        aurasSolved = new bool[aurasOnIsland.Length];
    }

    void Update()
    {
        CheckForUnlock();
    }
    
    /// <summary>
    /// An aura already marked solved is not queried again and still counts as solved. With an empty
    /// aura list, unlock stays true and the islands activate on the first Update. Once everything
    /// is solved, Unlock runs again every frame.
    /// </summary>
    void CheckForUnlock()
    {
        bool unlock = true;
        
        for (int i = 0; i < aurasOnIsland.Length; i++)
        {
            if (!aurasSolved[i])
            {
                bool sol = aurasOnIsland[i].IsSolved();
                aurasSolved[i] = sol;
                unlock &= sol;
            }
        }
        
        if (unlock)
        {
            Unlock();
        }
    }
    
    void Unlock()
    {
        foreach (GameObject o in islands)
        {
            o.SetActive(true);
        }
    }
}
