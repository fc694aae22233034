/*
 * Records and replays a timeline of sprite changes and named actions against the AudioSource's
 * clip. Start gives each target letter keys for its sprites and keypad keys for its actions, loads
 * any saved file, then draws the UI. Update advances currTime while playing and routes input: Tab
 * picks the target, bound keys add events through TrySetMarker, and Backspace or Delete remove the
 * nearest one. UpdateUI shows the sprite each target should have at currTime and, while playing,
 * triggers actions just passed. SaveAll and LoadFile convert the event list to and from JSON files
 * named after the clip.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

public class Choreograph : MonoBehaviour {
    private AudioSource aud;
    private AudioClip clip;
    private bool playing = false;
    public Toggle toggle;
    public Text timer;
    public Slider slide;
    /// <summary>
    /// Clip length in seconds, fixed in Start; it bounds playback and the marker strip.
    /// </summary>
    private float maxTime;
    /// <summary>
    /// Playhead in seconds; the audio is resynced to it only through SetPlaying.
    /// </summary>
    private float currTime;

    public SpriteSwitcher character;
    public SpriteSwitcher background;

    /// <summary>
    /// One timeline entry. Events created here carry either a sprite name or an action name, with
    /// the other left empty. Color is for display only and is not saved; LoadFile rebuilds it.
    /// </summary>
    [System.Serializable]
    public struct Event {
        public float time;
        public string target;
        public string sprite;
        public string action;
        public Color color;
    }

    [System.Serializable]
    public struct EventProfile {
        public KeyCode code;
        public string target;
        public string sprite;
        public string action;
        public Color color;
    }

    /// <summary>
    /// Per-target key layout. Start fills codes with one key per sprite followed by one per action,
    /// so index i below sprites.Length selects a sprite and later indices select actions[i -
    /// sprites.Length].
    /// </summary>
    [System.Serializable]
    public struct TargetProfile {
        public string target;
        public KeyCode[] codes;
        public Sprite[] sprites;
        public string[] actions;
    }


    public TargetProfile[] targets;
    /// <summary>
    /// Index into targets of the target that keys and deletion act on; Tab cycles it.
    /// </summary>
    private int currentTarget = 0;

    public EventProfile[] profiles;
    private int currObjectFocus = 0;

    private List<Event> events;

    private EventMarkerManager emm;

    private StatusText stat;
    private ChorSpriteList csl;

    /// <summary>
    /// Optional suffix for the file name; when empty the file is named by the clip alone.
    /// </summary>
    public string fileInstance = "";


    public Sprite[] sprites;

    /// <summary>
    /// When true, TrySetMarker may move the playhead onto a nearby event of the other kind.
    /// </summary>
    private bool snapping = true;

    private void Start() {
        aud = GetComponent<AudioSource> ();
        clip = aud.clip;
        maxTime = clip.length;
        events = new List<Event> ();
        emm = FindObjectOfType<EventMarkerManager> ();
        // EventMarkerManager needs the clip length before UpdateUI asks it to place markers.
        emm.SetUpBasics (maxTime);
        stat = FindObjectOfType<StatusText> ();
        csl = FindObjectOfType<ChorSpriteList> ();
        for (int i = 0; i < targets.Length; i++) {
            // Example: a target with sprites x, y, z and two actions gets codes A, B, C, Keypad0,
            // Keypad1, since adding 1 to a KeyCode steps to the next key in the enum.
            targets [i].codes = new KeyCode[targets [i].sprites.Length + targets [i].actions.Length];
            KeyCode currKeyCode = KeyCode.A;
            KeyCode currActionKeyCode = KeyCode.Keypad0;
            for (int j = 0; j < targets[i].codes.Length; j++) {
                if (j < targets [i].sprites.Length) {
                    targets [i].codes [j] = currKeyCode;
                    currKeyCode = (KeyCode)((int)currKeyCode + 1);
                } else {
                    targets [i].codes [j] = currActionKeyCode;
                    currActionKeyCode = (KeyCode)((int)currActionKeyCode + 1);
                }
            }
        }

        // LoadFile runs after the codes exist because it derives colors from codes.Length.
        LoadFile ();
        UpdateUI ();
    }

    public void SetPlaying(bool inPlaying) {
        playing = inPlaying;

        // Used both to start or stop and to resync the audio after currTime moved; a playhead past
        // the clip's end restarts from 0.
        if (currTime <= clip.length) {
            aud.time = currTime;
        } else {
            currTime = 0;
            aud.time = 0;
        }

        if (playing) {
            aud.Play ();
        } else {
            aud.Pause ();
        }

        UpdateUI ();
    }

    /// <summary>
    /// Moves only the playhead and UI; the audio catches up when SetPlaying runs, which Update does
    /// on mouse release.
    /// </summary>
    public void SetTime(float inTime) {
        currTime = inTime;
        UpdateUI ();
    }

    private void ResetPlaying() {
        SetPlaying (playing);
    }

    public void SetSnapping(bool snapVal) {
        snapping = snapVal;
    }

    private void UpdateUI() {
        
        toggle.isOn = playing;

        slide.maxValue = clip.length;
        slide.value = currTime;

        string timerText = "";
        // Formats m:ss by truncating to whole seconds; for example 75.4 prints as 1:15 and 65 as
        // 1:05.
        timerText += ((int)currTime / 60) + ":";
        if (((int)currTime) % 60 < 10)
            timerText += "0";
        timerText += ((int)currTime) % 60;

        timerText += "/";
        timerText += ((int)maxTime / 60) + ":";
        if (((int)maxTime % 60) < 10)
            timerText += "0";
        timerText += ((int)maxTime) % 60;

        timer.text = timerText;

        // Markers and the key list are rebuilt on every call, which includes every frame while
        // playing.
        emm.SetMarkers (events, targets[currentTarget].target);
        csl.SetProfiles (targets [currentTarget]);

        // For each target, every event of that target at or before the playhead whose sprite name
        // matches one of its sprites is visited. The last one in list order wins, which is the
        // latest in time when the list is time-ordered.
        for (int j = 0; j < targets.Length; j++) {
            Sprite currSprite = null;

            for (int i = 0; i < events.Count; i++) {

                if (events [i].time <= currTime && events [i].target == targets [j].target) {
                    for (int k = 0; k < targets[j].sprites.Length; k++) {
                        if (events [i].sprite == targets [j].sprites [k].name) {
                            currSprite = targets [j].sprites [k];
                        }
                    }
                }
            }

            if (currSprite != null) {
                // The names char and bg route to the two assigned SpriteSwitcher objects; any
                // other target name is looked up as a scene object by name and changed only if it
                // has an Image.
                if (targets [j].target == "char") {
                    character.GetComponent<Image> ().sprite = currSprite;
                } else if (targets [j].target == "bg") {
                    background.GetComponent<Image> ().sprite = currSprite;
                } else {
                    GameObject currTarg = GameObject.Find (targets [j].target);
                    if (currTarg != null) {
                        if (currTarg.GetComponent<Image> () != null) {
                            currTarg.GetComponent<Image> ().sprite = currSprite;
                        } 

                    }
                }
            }
        }

        if (playing) {
            // Example: with deltaTime 0.02 and currTime 3.00, actions timed in (2.98, 3.00] fire.
            // Targets are routed by the same names as sprites, but through SpriteSwitcher.Animate.
            for (int i = 0; i < events.Count; i++) {
            // Run actions whose time this frame's step reached, so each fires once as playback passes it
                if (events [i].action != "" && events [i].time <= currTime && events [i].time > currTime - Time.deltaTime) {
                    if (events [i].target == "char") {
                        character.Animate (events [i].action);
                    } else if (events [i].target == "bg") {
                        background.Animate (events [i].action);
                    } else {
                        GameObject currTarg = GameObject.Find (events [i].target);
                        if (currTarg != null) {
                            if (currTarg.GetComponent<SpriteSwitcher> () != null) {
                                currTarg.GetComponent<SpriteSwitcher> ().Animate (events [i].action);
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Turns a press of one of the current target's keys into an event at the playhead. If several
    /// bound keys go down in the same frame, the one with the highest index is used.
    /// </summary>
    private void TrySetMarker() {
        int inputValue = -1;

        for (int i = 0; i < targets[currentTarget].codes.Length; i++) {
            if (Input.GetKeyDown (targets [currentTarget].codes [i])) {
                inputValue = i;
            }
        }

        if (inputValue == -1)
            return;

        if (events.Count > 0) {
            for (int i = 0; i < events.Count; i++) {

                // With snapping on, a new event within 1 s of an existing event of the other kind
                // (sprite or action) of this target can take that event's exact time.
                if (Mathf.Abs (events [i].time - currTime) < 1.0f) {
                    // A key index at or past sprites.Length is an action and is matched with
                    // sprite-only events; a sprite index is matched with action-only events. When
                    // several events qualify, the last in list order sets the time.
                    if ((targets [currentTarget].sprites.Length <= inputValue && events [i].action == "") || (targets [currentTarget].sprites.Length > inputValue && events [i].sprite == "")) {
                        if (snapping && targets[currentTarget].target == events[i].target)
                            currTime = events [i].time;
                        
                    }

                }
                
            }
            bool added = false;
            // Inserting before the first event later than the playhead keeps the list in time
            // order when it already is; an event at an equal time goes after the existing ones.
            for (int i = 0; i < events.Count; i++) {
                if (events [i].time > currTime) {
                    Event newEvent = new Event ();
                    newEvent.time = currTime;
                    newEvent.target = targets [currentTarget].target;
                    if (inputValue < targets [currentTarget].sprites.Length) {
                        newEvent.sprite = targets [currentTarget].sprites [inputValue].name;
                        newEvent.action = "";
                    } else {
                        newEvent.sprite = "";
                        newEvent.action = targets [currentTarget].actions [inputValue - targets [currentTarget].sprites.Length];
                    }

                    // Hue is the key's index over the target's key count; with five codes, index 2
                    // gives hue 0.4. LoadFile derives the same hue, so colors survive a reload.
                    newEvent.color = Color.HSVToRGB ((float)inputValue / (targets [currentTarget].codes.Length), 0.7f, 0.9f);
                    events.Insert (i, newEvent);
                    added = true;
                    break;
                }
            }

            // No later event exists, so the new one goes at the end.
            if (!added) {
                Event newEvent = new Event ();
                newEvent.time = currTime;
                newEvent.target = targets [currentTarget].target;
                if (inputValue < targets [currentTarget].sprites.Length) {
                    newEvent.sprite = targets [currentTarget].sprites [inputValue].name;
                    newEvent.action = "";
                } else {
                    newEvent.sprite = "";
                    newEvent.action = targets [currentTarget].actions [inputValue - targets [currentTarget].sprites.Length];
                }

                newEvent.color = Color.HSVToRGB ((float)inputValue / (targets [currentTarget].codes.Length), 0.7f, 0.9f);
                events.Add (newEvent);
            }
        } else {
            Event newEvent = new Event ();
            newEvent.time = currTime;
            newEvent.target = targets [currentTarget].target;
            if (inputValue < targets [currentTarget].sprites.Length) {
                newEvent.sprite = targets [currentTarget].sprites [inputValue].name;
                newEvent.action = "";
            } else {
                newEvent.sprite = "";
                newEvent.action = targets [currentTarget].actions [inputValue - targets [currentTarget].sprites.Length];
            }

            newEvent.color = Color.HSVToRGB ((float)inputValue / (targets [currentTarget].codes.Length), 0.7f, 0.9f);
            events.Add (newEvent);
        }

        UpdateUI ();
    }

    /// <summary>
    /// Removes the current target's event nearest the playhead and leaves other targets' events
    /// alone. The starting closest of -99999 lets the first matching event win, and the strict
    /// comparison keeps the earlier index on a tie.
    /// </summary>
    private void DeleteMarker() {
        if (events.Count > 0) {
            float closest = -99999;
            int indexOfClosest = -1;
            for (int i = 0; i < events.Count; i++) {
                if (Mathf.Abs(currTime - events[i].time) < Mathf.Abs (currTime - closest) && targets[currentTarget].target == events[i].target) {
                    closest = events [i].time;
                    indexOfClosest = i;
                }
            }

            if (indexOfClosest != -1) {
                events.RemoveAt (indexOfClosest);
            }
        }
        UpdateUI ();
    }

    /// <summary>
    /// Copies time, target, sprite and action only. The Choreography folder under
    /// Application.dataPath must already exist, because File.WriteAllText does not create
    /// directories; LoadFile reads the same path.
    /// </summary>
    public void SaveAll() {
        ChoreographyFile outFile = new ChoreographyFile ();
        outFile.clipName = clip.name;
        outFile.actions = new ChoreographyFile.Action[events.Count];
        for (int i = 0; i < events.Count; i++) {
            outFile.actions [i].time = events [i].time;
            outFile.actions [i].target = events [i].target;
            outFile.actions [i].sprite = events [i].sprite;
            outFile.actions [i].action = events [i].action;
        }
        if (fileInstance != "") {
            File.WriteAllText (Application.dataPath + "/Choreography/" + outFile.clipName + "_" + fileInstance + ".json", JsonUtility.ToJson (outFile, true));
            stat.ShowStatus ("FILE SAVED TO\n'" + clip.name + "_" + fileInstance + ".json'");
        } else {
            File.WriteAllText (Application.dataPath + "/Choreography/" + outFile.clipName + ".json", JsonUtility.ToJson (outFile, true));
            stat.ShowStatus ("FILE SAVED TO\n'" + clip.name + ".json'");
        }
    }

    /// <summary>
    /// Each DeleteMarker call removes at most one event of the current target, so this clears up to
    /// 1000 of that target's events, leaves other targets' events in place, and redraws the UI on
    /// every pass.
    /// </summary>
    public void DeleteAll() {
        for (int i = 0; i < 1000; i++) {
            DeleteMarker ();
        }
        stat.ShowStatus ("ALL EVENTS DELETED");
    }

    /// <summary>
    /// Replaces the event list only when the file exists; otherwise the current events stay and
    /// only a status message appears. Events keep the file's order. Each one gets its color by
    /// matching its target, sprite and action against targets, and white when nothing matches.
    /// </summary>
    public void LoadFile() {
        if (fileInstance != "") {
            if (File.Exists (Application.dataPath + "/Choreography/" + clip.name + "_" + fileInstance + ".json")) {
                events.Clear ();
                string importJson = File.ReadAllText (Application.dataPath + "/Choreography/" + clip.name + "_" + fileInstance + ".json");
                ChoreographyFile inFile = JsonUtility.FromJson<ChoreographyFile> (importJson);

                for (int i = 0; i < inFile.actions.Length; i++) {
                    Event newEvent = new Event ();
                    newEvent.time = inFile.actions [i].time;
                    newEvent.target = inFile.actions [i].target;
                    newEvent.sprite = inFile.actions [i].sprite;
                    newEvent.action = inFile.actions [i].action;

                    bool colorSet = false;

                    for (int j = 0; j < targets.Length; j++) {
                        if (newEvent.target == targets [j].target) {
                            for (int k = 0; k < targets [j].sprites.Length; k++) {
                                if (newEvent.sprite == targets [j].sprites [k].name) {
                                    colorSet = true;
                                    newEvent.color = Color.HSVToRGB ((float)k / (targets [j].codes.Length), 0.7f, 0.9f);
                                }
                            }

                            for (int k = 0; k < targets [j].actions.Length; k++) {
                                if (newEvent.action == targets [j].actions [k]) {
                                    colorSet = true;
                                    // Action hues are offset by the sprite count to match the key
                                    // index used in TrySetMarker; with 3 sprites and 5 codes,
                                    // action 0 gets hue 3/5 = 0.6.
                                    newEvent.color = Color.HSVToRGB ((float)(k + targets [j].sprites.Length) / (targets [j].codes.Length), 0.7f, 0.9f);
                                }
                            }
                        }
                    }

                    if (!colorSet) {
                        newEvent.color = Color.white;
                    }

                    events.Add (newEvent);
                }
                UpdateUI ();
                stat.ShowStatus ("FILE LOADED:\n'" + clip.name + "_" + fileInstance + ".json'");
            } else {
                stat.ShowStatus ("NO FILE AT\n'" + clip.name + "_" + fileInstance + ".json'.\nCREATING NEW FILE.");
            }
        } else {
            // Same steps as above, for the file named by the clip alone.
            if (File.Exists (Application.dataPath + "/Choreography/" + clip.name + ".json")) {
                events.Clear ();
                string importJson = File.ReadAllText (Application.dataPath + "/Choreography/" + clip.name + ".json");
                ChoreographyFile inFile = JsonUtility.FromJson<ChoreographyFile> (importJson);

                for (int i = 0; i < inFile.actions.Length; i++) {
                    Event newEvent = new Event ();
                    newEvent.time = inFile.actions [i].time;
                    newEvent.target = inFile.actions [i].target;
                    newEvent.sprite = inFile.actions [i].sprite;
                    newEvent.action = inFile.actions [i].action;

                    bool colorSet = false;

                    for (int j = 0; j < targets.Length; j++) {
                        if (newEvent.target == targets [j].target) {
                            for (int k = 0; k < targets [j].sprites.Length; k++) {
                                if (newEvent.sprite == targets [j].sprites [k].name) {
                                    colorSet = true;
                                    newEvent.color = Color.HSVToRGB ((float)k / (targets [j].codes.Length), 0.7f, 0.9f);
                                }
                            }

                            for (int k = 0; k < targets [j].actions.Length; k++) {
                                if (newEvent.action == targets [j].actions [k]) {
                                    colorSet = true;
                                    newEvent.color = Color.HSVToRGB ((float)(k + targets [j].sprites.Length) / (targets [j].codes.Length), 0.7f, 0.9f);
                                }
                            }
                        }
                    }

                    if (!colorSet) {
                        newEvent.color = Color.white;
                    }

                    events.Add (newEvent);
                }
                UpdateUI ();
                stat.ShowStatus ("FILE LOADED:\n'" + clip.name + ".json'");
            } else {
                stat.ShowStatus ("NO FILE AT\n'" + clip.name + ".json'.\nCREATING NEW FILE.");
            }
        }
    }

    /// <summary>
    /// Order matters here: the playhead advances before TrySetMarker runs, so a key pressed this
    /// frame is stamped with the advanced time.
    /// </summary>
    private void Update() {

        if (Input.GetKeyDown (KeyCode.Tab)) {
            // Shift+Tab steps back through the targets and Tab steps forward, both wrapping.
            if (Input.GetKey (KeyCode.LeftShift)) {
                currentTarget--;
                if (currentTarget < 0)
                    currentTarget = targets.Length - 1;
            } else {
                currentTarget++;
                if (currentTarget >= targets.Length) {
                    currentTarget = 0;
                }
            }
            UpdateUI ();
        } 

        if (Input.GetKeyDown (KeyCode.Space)) {
            SetPlaying (!playing);
        }

        // Releasing the mouse resyncs the audio to currTime, which the slider may have moved
        // through SetTime.
        if (Input.GetMouseButtonUp (0)) {
            SetPlaying (playing);
        }

        if (playing) {
            currTime += Time.deltaTime;
            // Passing the clip's end stops playback. Because currTime then exceeds the clip
            // length, SetPlaying also rewinds it to 0.
            if (currTime > maxTime) {
                SetPlaying (!playing);
            }
            UpdateUI ();
        }

        // Every key press reaches TrySetMarker, which ignores keys not bound to the current
        // target.
        if (Input.anyKeyDown) {
            TrySetMarker ();
        }

        if (Input.GetKeyDown (KeyCode.Backspace) || Input.GetKeyDown (KeyCode.Delete)) {
            DeleteMarker ();
        }

        // Arrow keys seek half a second, clamped at 0. Stepping past the end parks the playhead
        // 0.1 s before it and pauses.
        if (Input.GetKeyDown (KeyCode.LeftArrow)) {
            currTime -= 0.5f;
            if (currTime < 0)
                currTime = 0;
            SetPlaying (playing);
        }
        if (Input.GetKeyDown (KeyCode.RightArrow)) {
            currTime += 0.5f;
            if (currTime > maxTime) {
                currTime = maxTime - 0.1f;
                SetPlaying (false);
            }
            SetPlaying (playing);
        }
    }
}

/// <summary>
/// JSON shape written by SaveAll and read by LoadFile through JsonUtility; Action mirrors
/// Choreograph.Event without its color.
/// </summary>
public class ChoreographyFile {
    public string clipName;

    [System.Serializable]
    public struct Action {
        public float time;
        public string target;
        public string sprite;
        public string action;
    }

    public Action[] actions;
    public string next;
}
