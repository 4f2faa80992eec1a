/*
 * Toggles a pause menu with the Escape key and provides quit and restart actions. Pausing disables
 * HideMouse on gameObject1 and Flight on gameObject2, frees and shows the cursor, hides the GUI
 * and shows the pause canvas; a second Escape reverses each step.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class PlayPause : MonoBehaviour
{
    public GameObject gameObject1;
    public GameObject gameObject2;
    public GameObject StartMenu;
    public GameObject PauseMenu;
    public GameObject GUI;

    private Flight bird;
    private CinematicOpening cinematic;

    // Start is called before the first frame update
    void Start()
    {
        bird = FindObjectOfType<Flight>();
    }

    // Update is called once per frame
    void Update()
    { //Press esc to pause
        // Pausing is refused while the start menu canvas is up; the first branch needs the pause
        // canvas off and the second needs it on, so one key press takes only one branch.
        if (Input.GetKeyDown("escape") && StartMenu.GetComponent<Canvas>().enabled == false && PauseMenu.GetComponent<Canvas>().enabled == false)
        {
            gameObject1.GetComponent<HideMouse>().enabled = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            gameObject2.GetComponent<Flight>().enabled = false;
            GUI.SetActive(false);
            PauseMenu.GetComponent<Canvas>().enabled = true;
        }
        //Press ESC again to unpause
        else if (Input.GetKeyDown("escape") && PauseMenu.GetComponent<Canvas>().enabled == true)
        {
            gameObject1.GetComponent<HideMouse>().enabled = true;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            gameObject2.GetComponent<Flight>().enabled = true;
            GUI.SetActive(true);
            PauseMenu.GetComponent<Canvas>().enabled = false;
        }


    }
    public void Quit()
    {
        Application.Quit();
        print("quitting");
    }

    public void Main_Menu()
    {
        // Reloading the active scene by name restarts it from its initial state.
        Scene scene = SceneManager.GetActiveScene();
        SceneManager.LoadScene(scene.name);
    }

}
