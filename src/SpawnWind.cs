/*
 * Repeatedly spawns a copy of the first wind prefab at every spawn location, and destroys each
 * copy two seconds later.
 */
using UnityEngine;

public class SpawnWind : MonoBehaviour
{
    public Transform[] spawnLocations;
    public GameObject[] curlyWindPrefab;
    public GameObject[] curlyWindClone;
    
    void spawnWind()
    {
      for (int i = 0; i < spawnLocations.Length; i++)
      {
        curlyWindClone[0] = Instantiate(curlyWindPrefab[0], spawnLocations[i].transform.position, Quaternion.Euler(0,0,0));
        Destroy(curlyWindClone[0], 2);
      }
    }
    
    void Awake()
    {
      // The start delay (0–3 s) and repeat interval (2–5 s) are drawn once per object, so the
      // interval stays fixed afterwards.
      InvokeRepeating("spawnWind", Random.Range(0f,3f), Random.Range(2f,5f));   
    }
}
