/*
 * Exercises the choreography editor scene through the player's inputs. Each test builds a fresh
 * Editor scene over a new temporary data path. It then drives the scene with key taps, wheel
 * scrolls, a mouse release and direct calls on Choreograph. Results are read back from the scene's
 * Text and Image components, the marker images and the saved JSON file. Awake and Start run only
 * on the first Host.Frame, so most tests begin with one frame before any key.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Player;

public class EditorTests {
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own freshly started scene
    /// and Choreograph.
    /// </summary>
    readonly Choreograph ch;

    public EditorTests() {
        Scenes.NewDataPath();
        Scenes.Start("Editor");
        ch = Find<Choreograph>();
    }

    /// <summary>
    /// The prefab object "Marker" is a separate root object, so only the markers placed under
    /// "Markers" are counted.
    /// </summary>
    static Image[] Markers() => GameObject.Find("Markers").GetComponentsInChildren<Image>();

    static string Events() {
        Find<Choreograph>().SaveAll();
        // Saves first and reads the file back, so this shows the events as stored and in file
        // order; an event at 1 s that sets char's sprite to happy reads "1char:happy".
        return string.Join(" ", JsonUtility.FromJson<ChoreographyFile>(Saved()).actions.Select(a => a.time + a.target + ":" + a.sprite + a.action));
    }

    [Fact]
    public void Start_maps_the_keys_and_reports_a_missing_file() {
        Host.Frame();
        // Sprites take the letter keys from A and actions the keypad keys from Keypad0, each in
        // profile order.
        Assert.Equal("TARGET: char\nA: neutral\nB: happy\nC: sad\nKeypad0: Curtsy\nKeypad1: FadeIn\nKeypad2: FadeOut\n", Text("KeyList"));
        // bg has two sprites and two actions, so its keys are A, B, Keypad0 and Keypad1.
        Assert.Equal(new[] { KeyCode.A, KeyCode.B, KeyCode.Keypad0, KeyCode.Keypad1 }, ch.targets[1].codes);
        Assert.Equal("NO FILE AT\n'line1.json'.\nCREATING NEW FILE.", Text("Status"));
        Assert.Equal("0:00/0:05", Text("Timer"));
        Assert.Empty(Markers());
    }

    [Fact]
    public void Playing_seeking_and_the_rewind_past_the_end() {
        AudioSource aud = ch.GetComponent<AudioSource>();
        // A 75.8 s clip, so the total shows as 1:15 in minutes and whole seconds.
        aud.clip = Scenes.Clip("line1", 75.8f);
        Host.Frame();
        Tap(KeyCode.Space);
        Assert.True(ch.toggle.isOn && aud.isPlaying);
        Host.Run(1.5f);
        // Run(1.5f) is 96 frames of 1/64 s, and 1.5 s shows as 0:01 because the seconds are
        // truncated.
        Assert.Equal("0:01/1:15", Text("Timer"));
        ch.SetPlaying(false);
        Assert.False(ch.toggle.isOn || aud.isPlaying);
        ch.SetTime(63.25f);
        Host.ReleaseMouse();
        Host.Frame();
        Assert.Equal((63.25f, 63.25f), (ch.slide.value, aud.time));
        Assert.Equal("1:03/1:15", Text("Timer"));
        Tap(KeyCode.RightArrow);
        Tap(KeyCode.LeftArrow);
        Tap(KeyCode.LeftArrow);
        // One right tap and two left taps from 63.25 give 62.75, so each arrow step is 0.5 s.
        Assert.Equal((62.75f, 62.75f), (ch.slide.value, aud.time));
        ch.SetTime(75.5f);
        Tap(KeyCode.RightArrow);
        // From 75.5 a 0.5 s step would pass the end at 75.8, so the value stops at 75.8 - 0.1 =
        // 75.7.
        Assert.Equal(75.8f - 0.1f, ch.slide.value);
        Tap(KeyCode.Space);
        Host.Run(0.25f);
        // From 75.7 the clip reaches its end within the 0.25 s, and playback stops and rewinds to
        // 0.
        Assert.False(ch.toggle.isOn || aud.isPlaying);
        Assert.Equal(0, ch.slide.value);
        Assert.Equal("0:00/1:15", Text("Timer"));
    }

    [Fact]
    public void Tab_and_Shift_Tab_cycle_the_targets_round() {
        Host.Frame();
        Tap(KeyCode.Tab);
        Assert.Equal("TARGET: bg\nA: room\nB: street\nKeypad0: FadeIn\nKeypad1: ZoomIn\n", Text("KeyList"));
        Tap(KeyCode.Tab);
        Tap(KeyCode.Tab);
        Assert.StartsWith("TARGET: char\n", Text("KeyList"));
        Host.Press(KeyCode.LeftShift, true);
        Tap(KeyCode.Tab);
        Host.Release(KeyCode.LeftShift);
        Assert.StartsWith("TARGET: eye\n", Text("KeyList"));
    }

    [Fact]
    public void A_key_places_an_event_its_marker_and_the_sprite_in_effect() {
        Host.Frame();
        ch.SetTime(2.5f);
        Tap(KeyCode.B);
        Image marker = Markers().Single();
        Assert.Equal(Color.HSVToRGB(1f / 6, 0.7f, 0.9f), marker.color);
        // The x is time / length * width - width / 2: 2.5 / 5 * 800 - 400 = 0, and 1.25 s gives
        // -200 below.
        Assert.Equal(new Vector2(0, 20), ((RectTransform)marker.transform).anchoredPosition);
        Assert.Equal("happy", Image("char").sprite.name);
        Tap(KeyCode.Tab);
        ch.SetTime(1.25f);
        Tap(KeyCode.Keypad1);
        Assert.Equal(new Vector2(-200, -20), ((RectTransform)Markers()[0].transform).anchoredPosition);
        // After Tab the char event turns grey and moves to y 50, while the current target's action
        // sits at y -20.
        Assert.Equal(new Color(0.7f, 0.7f, 0.7f), Markers()[1].color);
        Assert.Equal(new Vector2(0, 50), ((RectTransform)Markers()[1].transform).anchoredPosition);
        Tap(KeyCode.Tab);
        Tap(KeyCode.B);
        Assert.Equal("shut", Image("eye").sprite.name);
        // B on eye sets eye's sprite only, so char keeps happy.
        Assert.Equal("happy", Image("char").sprite.name);
    }

    [Fact]
    public void Actions_reach_the_targets_SpriteSwitcher_while_playing() {
        Host.Frame();
        ch.SetTime(1);
        // Keypad1 is FadeIn on char and ZoomIn on bg, and both are placed at 1 s.
        Tap(KeyCode.Keypad1);
        Tap(KeyCode.Tab);
        Tap(KeyCode.Keypad1);
        Assert.Equal(0, Image("char").color.a);
        ch.SetTime(0);
        Tap(KeyCode.Space);
        Host.Run(2.5f);
        Assert.True(Image("char").color.a >= 1);
        Assert.Equal(1.1f, GameObject.Find("bg").transform.localScale.x);
    }

    [Fact]
    public void Events_keep_time_order_and_snap_to_the_other_kind_of_this_target_within_a_second() {
        Host.Frame();
        ch.SetTime(3);
        Tap(KeyCode.A);
        ch.SetTime(1);
        Tap(KeyCode.B);
        ch.SetTime(1.5f);
        Tap(KeyCode.Keypad0);
        ch.SetSnapping(false);
        ch.SetTime(3.5f);
        Tap(KeyCode.Keypad1);
        ch.SetSnapping(true);
        ch.SetTime(3.25f);
        Tap(KeyCode.C);
        Tap(KeyCode.Tab);
        ch.SetTime(1.25f);
        Tap(KeyCode.A);
        // Curtsy at 1.5 snaps to the happy event at 1. With snapping off, FadeIn stays at 3.5. Sad
        // at 3.25 snaps to FadeIn at 3.5, which is 0.25 away. bg's room at 1.25 stays put, since
        // no bg event of the other kind exists.
        Assert.Equal("1char:happy 1char:Curtsy 1.25bg:room 3char:neutral 3.5char:FadeIn 3.5char:sad", Events());
    }

    [Fact]
    public void Delete_removes_the_current_targets_nearest_event_and_DeleteAll_only_its_own() {
        Host.Frame();
        ch.SetTime(1);
        Tap(KeyCode.A);
        ch.SetTime(3);
        Tap(KeyCode.B);
        Tap(KeyCode.Tab);
        ch.SetTime(2.5f);
        Tap(KeyCode.A);
        Tap(KeyCode.Tab);
        Tap(KeyCode.Tab);
        ch.SetTime(2.4f);
        Tap(KeyCode.Backspace);
        // At 2.4 the char events are 1.4 s and 0.6 s away, so happy at 3 goes. bg's room, only 0.1
        // s away, stays because another target is current.
        Assert.Equal("1char:neutral 2.5bg:room", Events());
        Tap(KeyCode.Delete);
        Tap(KeyCode.C);
        Tap(KeyCode.Keypad2);
        ch.DeleteAll();
        Assert.Equal("ALL EVENTS DELETED", Text("Status"));
        // DeleteAll clears whatever Delete, C and Keypad2 left on char, but keeps bg's event.
        Assert.Equal("2.5bg:room", Events());
    }

    [Fact]
    public void SaveAll_writes_the_file_and_LoadFile_brings_back_the_events_and_their_colours() {
        Host.Frame();
        ch.SetTime(1);
        Tap(KeyCode.C);
        ch.SetTime(2);
        Tap(KeyCode.Keypad2);
        Tap(KeyCode.Tab);
        Tap(KeyCode.A);
        Tap(KeyCode.Tab);
        Tap(KeyCode.Tab);
        Color[] placed = Markers().Select(m => m.color).ToArray();
        ch.SaveAll();
        Assert.Equal("FILE SAVED TO\n'line1.json'", Text("Status"));
        ChoreographyFile file = JsonUtility.FromJson<ChoreographyFile>(Saved());
        Assert.Equal("line1", file.clipName);
        // The action event is stored with an empty sprite.
        Assert.Equal(new[] { "sad", "", "room" }, file.actions.Select(a => a.sprite));
        ch.DeleteAll();
        Host.Frame();
        // Two Tabs from bg pass eye and come back to char, so DeleteAll leaves only bg's room
        // marker.
        Assert.Single(Markers());
        ch.LoadFile();
        Host.Frame();
        Assert.Equal("FILE LOADED:\n'line1.json'", Text("Status"));
        Assert.Equal(placed, Markers().Select(m => m.color));
    }

    [Fact]
    public void The_file_instance_names_the_file_saved_and_loaded_at_start() {
        // Set before the first frame, as the file is read in Start; the name becomes
        // line1_take2.json.
        ch.fileInstance = "take2";
        Host.Frame();
        Assert.Equal("NO FILE AT\n'line1_take2.json'.\nCREATING NEW FILE.", Text("Status"));
        Tap(KeyCode.Tab);
        Tap(KeyCode.B);
        ch.SaveAll();
        Assert.Equal("FILE SAVED TO\n'line1_take2.json'", Text("Status"));
        // Host.Start keeps Application.dataPath, so the new Editor scene finds the file saved
        // above.
        Scenes.Start("Editor");
        Find<Choreograph>().fileInstance = "take2";
        Host.Frame();
        Assert.Equal("FILE LOADED:\n'line1_take2.json'", Text("Status"));
        // The B event placed on bg at time 0 is applied once the file is loaded.
        Assert.Equal("street", Image("bg").sprite.name);
    }

    [Fact]
    public void The_wheel_scrolls_the_key_list_round_with_a_mark_where_it_starts_again() {
        Host.Frame();
        Host.Scroll(1);
        Host.Frame();
        // One wheel step up moves the last entry, Keypad2, to the top, and "===" marks where the
        // list starts again.
        Assert.Equal("TARGET: char\nKeypad2: FadeOut\n===\nA: neutral\nB: happy\nC: sad\nKeypad0: Curtsy\nKeypad1: FadeIn\n", Text("KeyList"));
        Host.Scroll(-1);
        Host.Frame();
        Host.Scroll(-1);
        Host.Frame();
        // Two steps down from there leave a net step of one down, so A moves below the mark.
        Assert.Equal("TARGET: char\nB: happy\nC: sad\nKeypad0: Curtsy\nKeypad1: FadeIn\nKeypad2: FadeOut\n===\nA: neutral\n", Text("KeyList"));
    }
}
