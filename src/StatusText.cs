/*
 * Shows a status message in opaque white, then starts fading it out two seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusText : MonoBehaviour {

    Text text;
    bool hiding;

    void Awake() {
        text = GetComponent<Text>();
    }

    public void ShowStatus(string inStatus) {
        text.text = inStatus;
        hiding = false;
        text.color = Color.white;
        // Cancels a hide pending from an earlier message, so each message gets its full two
        // seconds.
        CancelInvoke();
        Invoke("HideStatus", 2f);
    }

    void HideStatus() {
        hiding = true;
    }

    void Update() {
        if(hiding) {
            // Moves three percent of the way to transparent each frame, so the fade depends on
            // frame rate.
            text.color = Color.Lerp(text.color, new Color(1, 1, 1, 0), 0.03f);
        }
    }
}
