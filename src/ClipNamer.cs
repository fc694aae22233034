/*
 * Logs the assigned audio clip's instance ID whenever GiveName is called.
 */
using UnityEngine;

public class ClipNamer : MonoBehaviour {
    public AudioClip clip;

    private void Start() {
        
    }

    public void GiveName() {
        Debug.Log (clip.GetInstanceID ());
    }

    private void Update() {

    }
}
