/*
 * Crossfades background audio between two AudioSource components on the same object. PlayClip
 * finds a clip by name, swaps which source is current and starts the clip there. Update then eases
 * the current source toward maxVolume and the other toward zero every frame, so the old clip fades
 * out as the new one fades in. TakeCommand treats any string that parses as a float as a volume
 * and anything else as a clip name.
 */
using UnityEngine;

public class Ambience : MonoBehaviour {
    [System.Serializable]
    public struct ClipInfo {
        public string name;
        public AudioClip clip;
    }

    private AudioSource[] sources;
    private int currSource = 0;
    private int altSource = 1;

    public ClipInfo[] clips;

    private float maxVolume = 1;
    private float zeroTargetVolume;
    private float oneTargetVolume;
    private float speed = 3;

    private float minVolume = 0f;

    private void Start() {
        // Indexes 0 and 1 are both used, so the object needs at least two AudioSource components.
        sources = GetComponents<AudioSource> ();
    }

    public void TakeCommand(string inCommand) {
        float volume = 0;
        if (float.TryParse (inCommand, out volume)) {
            Debug.Log ("Setting volume: " + volume);
            SetVolume (volume);
        } else {
            Debug.Log ("Playing clip: " + inCommand);
            PlayClip (inCommand);
        }
        
    }

    public void PlayClip(string clipName) {
        // clips[0] is read before the search, so clips must hold at least one entry; this default
        // is dropped when no name matches.
        AudioClip newClip = clips [0].clip;
        bool found = false;
        foreach (ClipInfo ci in clips) {
            if(ci.name == clipName) {
                found = true;
                newClip = ci.clip;
                break;
            }
        }

        if (!found) {
            Debug.LogError ("Clip not found!");
            return;
        }

        if(currSource == 0) {
            currSource = 1;
            altSource = 0;
        } else {
            currSource = 0;
            altSource = 1;
        }

        sources [currSource].clip = newClip;
        sources [currSource].Play ();
    }

    public void SetVolume(float newVolume) {
        maxVolume = newVolume;
    }

    private void Update() {
        // Each frame closes a fraction speed * deltaTime of the gap; at 60 fps that is 3/60 =
        // 0.05, so 5% of the remaining distance.
        sources [currSource].volume = Mathf.Lerp (sources [currSource].volume, maxVolume, speed * Time.deltaTime);
        sources [altSource].volume = Mathf.Lerp (sources [altSource].volume, minVolume, speed * Time.deltaTime);
    }

}
