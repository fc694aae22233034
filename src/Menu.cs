/*
 * Loads a scene by name or quits the application, for use from UI controls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour {

    void Start () {
        
    }

    public void LoadScene(string inScene) {
        SceneManager.LoadScene(inScene);
    }

    public void Quit() {
        Application.Quit();
    }

    void Update () {
        
    }
}
