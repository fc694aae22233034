/*
 * Keeps this object across scene loads, then immediately loads the MainMenu scene.
 */
using UnityEngine;

public class LoaderMusic : MonoBehaviour {
    private void Start() {
        DontDestroyOnLoad (this);
        UnityEngine.SceneManagement.SceneManager.LoadScene ("MainMenu");
    }

    private void Update() {

    }
}
