using UnityEngine;

public class InvisibleWall : MonoBehaviour
{
    public ParticleSystem windwall;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// The wind effect plays for any collider entering the trigger, not only the bird.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        print("HI");
        windwall.Play();
    }
}
