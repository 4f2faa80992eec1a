/*
 * Hides and locks the cursor when enabled; Escape then switches between locked-hidden and
 * free-visible.
 */
using UnityEngine;

public class HideMouse : MonoBehaviour
{
    void OnEnable(){
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }
    void Update()
    {  
        if(Input.GetKeyDown("escape"))
        {
            if(Cursor.lockState == CursorLockMode.Locked)
                Cursor.lockState = CursorLockMode.None;
            else
                Cursor.lockState = CursorLockMode.Locked;
            // Visibility is flipped rather than tied to the lock state, so both change together on
            // each press.
            Cursor.visible = !Cursor.visible;
        }   
    }
}
