/*
 * Shows the current choreography target's key bindings as a text list that the mouse wheel
 * rotates. SetProfiles builds one "key: name" line per code, sprites first and then actions, and
 * RenderStrings prints them starting at index, wrapping to the start after a "===" line.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChorSpriteList : MonoBehaviour {
    private int index;
    public string target;
    public string[] sprites;
    private Text text;

    private void Start() {
        text = GetComponent<Text> ();
    }

    public void SetProfiles(Choreograph.TargetProfile profile) {
        target = profile.target;
        sprites = new string[profile.codes.Length];
        for (int i = 0; i < sprites.Length; i++) {
            sprites [i] = "";
            sprites [i] += profile.codes [i] + ": ";
            if (i < profile.sprites.Length) {
                sprites [i] += profile.sprites [i].name;
            } else {
                sprites [i] += profile.actions [i - profile.sprites.Length];
            }
        }
        // Keeps the scroll position valid when the new target has fewer entries.
        if (index >= sprites.Length)
            index = 0;
        RenderStrings ();
    }

    private void RenderStrings() {
        string outString = "";
        outString += "TARGET: " + target + "\n";
        for (int i = 0; i < sprites.Length; i++) {
            // Example with four entries and index 1: entries 1, 2 and 3 print, then "===", then
            // entry 0; with index 0 the separator never appears.
            if (i + index < sprites.Length) {
                outString += sprites[i + index];
            } else {
                if (i + index == sprites.Length) {
                    outString += "===";
                    outString += "\n";
                }
                outString += sprites [i + index - sprites.Length];
            }
            outString += "\n";
        }
        text.text = outString;
    }

    private void Update() {
        
        // Wheel up moves back and wraps to the last entry; wheel down moves forward and wraps to
        // 0.
        if (Input.mouseScrollDelta.y > 0) {
            index--;
            if (index < 0)
                index = sprites.Length - 1;
            RenderStrings ();
        } else if (Input.mouseScrollDelta.y < 0) {
            index++;
            if (index >= sprites.Length)
                index = 0;
            RenderStrings ();
        }
    }



}
