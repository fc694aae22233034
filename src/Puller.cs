/*
 * Plays choreographed voice clips for dialogue commands and escalates idle nudges into a count-up
 * that ends in the Credits scene. LoadClip waits for any playing audio, parses the JSON
 * choreography whose asset name matches, plays the clip it names, and fires its timed actions in
 * order as time passes. SetNudge picks the active nudge set, SetNudgeable arms or clears the idle
 * timer, and Update advances it. Once PlayCountUp sets stopped, PlayClip drops every request and
 * LoadClip calls that start afterwards stall.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yarn.Unity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Puller : MonoBehaviour {

    /// <summary>
    /// FullAuto lets Update play both nudges and then the automatic count-up; ManualOnly plays only
    /// nudge1, leaving the count-up to Escape.
    /// </summary>
    [System.Serializable]
    public enum nudgeBehavior {
        FullAuto,
        ManualOnly
    }
    [System.Serializable]
    public struct NudgeInfo {
        public string name;
        public nudgeBehavior behavior;
        public AudioClip nudge1;
        public AudioClip nudge2;
        public AudioClip postNudge;
        public AudioClip countUpAuto;
        public AudioClip countUpManual;
    }
    public Image emergencyBlackout;
    /// <summary>
    /// Set only by PlayCountUp and never cleared here.
    /// </summary>
    bool stopped;
    public string clipName;
    public Image character;
    public Image background;
    AudioSource aud;
    ChoreographyFile ch;
    public Sprite[] sprites;
    public AudioClip[] clips;
    public TextAsset[] chors;
    public NudgeInfo[] nudges;
    /// <summary>
    /// Stays 0 until SetNudge matches, so nudges must not be empty when Update or PlayCountUp read
    /// it.
    /// </summary>
    int currentNudge;
    /// <summary>
    /// Counts idle periods of maxTime seconds since the last SetNudgeable call.
    /// </summary>
    int nudgeStage;
    float nudgeTimer;
    bool canNudge;

    [System.Serializable]
    public struct SpriteInfo {
        public string name;
        public Sprite sprite;
    }

    void Awake() {
        aud = GetComponent<AudioSource>();
        amb = FindObjectOfType<Ambience>();
    }

    Ambience amb;
    float maxTime = 30f;

    [YarnCommand("SetNudge")]
    public void SetNudge(string nudgeName) {
        // On a miss currentNudge keeps its previous value; on duplicate names the first match
        // wins.
        bool success = false;
        for(int i = 0; i < nudges.Length; i++) {
            if(nudgeName == nudges[i].name) {
                currentNudge = i;
                success = true;
                break;
            }
        }

        if(!success) {
            Debug.LogError("NUDGE NOT FOUND");
        }
    }

    public void SetNudgeable(bool nudgeable) {
        Debug.Log("Nudge set: " + nudgeable);
        if(!nudgeable) {
            // Turning nudging off after at least one nudge played plays that set's postNudge clip.
            if(nudgeStage > 0) {
                PlayClip(nudges[currentNudge].postNudge);
            }

        }
        // Both enabling and disabling reset the stage and timer, so the next nudge comes a full
        // maxTime later.
        nudgeStage = 0;
        nudgeTimer = 0;
        canNudge = nudgeable;
    }

    public void PlayClip(AudioClip clip) {
        if(stopped) return;
        aud.clip = clip;
        aud.Play();
    }

    [YarnCommand("load")]
    public IEnumerator LoadClip(string inName) {
        // If a count-up is already running, the coroutine waits 99999 seconds before going on.
        if(stopped) yield return new WaitForSeconds(99999);
        Debug.Log(inName);
        // Waits at least one frame, then until the current clip ends, so a new clip never cuts off
        // one already playing.
        yield return new WaitForEndOfFrame();
        while(aud.isPlaying) {
            yield return new WaitForEndOfFrame();
        }
        clipName = inName;
        bool foundChoreo = false;
        // There is no break, so among choreographies with the same name the last one wins; the
        // clip search below works the same way.
        for(int i = 0; i < chors.Length; i++) {
            if(clipName == chors[i].name) {
                ch = JsonUtility.FromJson<ChoreographyFile>(chors[i].text);
                foundChoreo = true;
            }
        }
        // A missing choreography or audio clip is logged and the coroutine ends without playing
        // anything.
        if(!foundChoreo) {
            Debug.LogError("FILE NOT FOUND: " + clipName);
            yield break;
        }

        bool foundActualFile = false;
        for(int i = 0; i < clips.Length; i++) {
            if(clips[i].name == ch.clipName) {
                aud.clip = clips[i];
                foundActualFile = true;
            }
        }
        if(!foundActualFile) {
            Debug.LogError("CLIP NOT FOUND:" + ch.clipName);
            yield break;
        }
        aud.Play();

        // Only the action at stage is tested each frame, so ch.actions must be sorted by time and
        // at most one action fires per frame; with times 1.0 then 0.5, the 0.5 action fires only
        // after 1.0 has passed.
        int stage = 0;
        float timer = 0;
        // The timer sums Time.deltaTime rather than reading the playback position, and actions
        // timed at or after the clip length never fire.
        while(timer < aud.clip.length) {
            if(Input.GetKey(KeyCode.Z) && Input.GetKey(KeyCode.I)) {
                aud.Stop();
                break;
            }
            timer += Time.deltaTime;

            if(stage < ch.actions.Length) {
                if(timer > ch.actions[stage].time) {
                    // A non-empty sprite swaps an image; an empty one passes the action string to
                    // a SpriteSwitcher or to Ambience. "char" and "bg" use the serialized images,
                    // and any other target is found by GameObject name.
                    if(ch.actions[stage].sprite != "") {

                        if(ch.actions[stage].target == "char") {
                            string spriteName = ch.actions[stage].sprite;
                            Sprite newSprite = null;
                            foreach(Sprite s in sprites) {
                                if(s.name == spriteName) {
                                    newSprite = s;
                                    break;
                                }
                            }
                            // A missing sprite is logged but null is still assigned, blanking the
                            // image.
                            if(newSprite == null) {
                                Debug.LogErrorFormat("Can't find sprite named {0}!", spriteName);
                            }
                            character.sprite = newSprite;
                        } else if(ch.actions[stage].target == "bg") {
                            string spriteName = ch.actions[stage].sprite;
                            Sprite newSprite = null;
                            foreach(Sprite s in sprites) {
                                if(s.name == spriteName) {
                                    newSprite = s;
                                    break;
                                }
                            }
                            if(newSprite == null) {
                                Debug.LogErrorFormat("Can't find sprite named {0}!", spriteName);
                            }
                            background.sprite = newSprite;
                        } else {
                            string spriteName = ch.actions[stage].sprite;
                            Sprite newSprite = null;
                            foreach(Sprite s in sprites) {
                                if(s.name == spriteName) {
                                    newSprite = s;
                                    break;
                                }
                            }
                            if(newSprite == null) {
                                Debug.LogErrorFormat("Can't find sprite named {0}!", spriteName);
                            }
                            GameObject.Find(ch.actions[stage].target).GetComponent<Image>().sprite = newSprite;
                        }
                    } else {
                        if(ch.actions[stage].target == "char") {
                            character.GetComponent<SpriteSwitcher>().Animate(ch.actions[stage].action);
                        } else if(ch.actions[stage].target == "bg") {
                            background.GetComponent<SpriteSwitcher>().Animate(ch.actions[stage].action);
                        } else if(ch.actions[stage].target == "amb") {
                            amb.TakeCommand(ch.actions[stage].action);
                        } else {
                            Debug.Log("Animating: " + ch.actions[stage].target);
                            SpriteSwitcher switcher = GameObject.Find(ch.actions[stage].target).GetComponent<SpriteSwitcher>();
                            Debug.Log(switcher);
                            switcher.Animate(ch.actions[stage].action);
                        }
                    }
                    stage++;
                }
            }

            yield return new WaitForEndOfFrame();
        }


        yield return null;
    }

    /// <summary>
    /// Blacks out the screen and mutes ambience, then plays the manual or automatic count-up clip.
    /// </summary>
    public void PlayCountUp(bool manual) {
        emergencyBlackout.color = Color.black;
        amb.SetVolume(0);
        if(manual) {
            PlayClip(nudges[currentNudge].countUpManual);
            // Quit is invoked by name once the clip's length has elapsed, loading Credits.
            Invoke("Quit", nudges[currentNudge].countUpManual.length);
        } else {
            PlayClip(nudges[currentNudge].countUpAuto);
            Invoke("Quit", nudges[currentNudge].countUpAuto.length);
        }

        // Set after PlayClip so the count-up clip itself still plays.
        stopped = true;
    }

    [YarnCommand("quit")]
    void Quit() {
        SceneManager.LoadScene("Credits");
    }

    void Update() {
        if(canNudge) {
            nudgeTimer += Time.deltaTime;
            // With maxTime 30 under FullAuto, nudge1 plays after 30 idle seconds, nudge2 after 60
            // and the automatic count-up after 90; later stages match no branch.
            if(nudgeTimer > maxTime) {
                nudgeTimer = 0;
                if(nudgeStage == 0) {
                    PlayClip(nudges[currentNudge].nudge1);
                }
                if(nudgeStage == 1 && nudges[currentNudge].behavior == nudgeBehavior.FullAuto) {
                    PlayClip(nudges[currentNudge].nudge2);
                }
                if(nudgeStage == 2 && nudges[currentNudge].behavior == nudgeBehavior.FullAuto) {
                    PlayCountUp(false);
                }
                nudgeStage++;
            }
        }
        // Escape starts the manual count-up at any time before a count-up has started.
        if(Input.GetKeyDown(KeyCode.Escape) && !stopped) {
            PlayCountUp(true);
        }
    }
}
