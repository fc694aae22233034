using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Yarn.Unity;
using static Player;

public class GameTests {
    /// <summary>
    /// Each action has a time in seconds, a target object name and either a sprite name or an
    /// action string, with the other field empty; "char" gets both a sprite and a FadeIn at 0.5,
    /// and "amb" receives "wind" at 2.5.
    /// </summary>
    const string Talk = """
        {"clipName": "line1", "actions": [
          {"time": 0.5, "target": "char", "sprite": "happy", "action": ""},
          {"time": 0.5, "target": "char", "sprite": "", "action": "FadeIn"},
          {"time": 1, "target": "bg", "sprite": "street", "action": ""},
          {"time": 1.5, "target": "eye", "sprite": "shut", "action": ""},
          {"time": 2, "target": "eye", "sprite": "", "action": "SnapIn"},
          {"time": 2.5, "target": "amb", "sprite": "", "action": "wind"}]}
        """;

    /// <summary>
    /// xUnit builds a new instance for every test, so each one starts on a new data path that
    /// already holds talk.json.
    /// </summary>
    public GameTests() {
        Scenes.NewDataPath();
        Write("talk", Talk);
    }

    /// <summary>
    /// Writes into the same Choreography folder that Player.Saved reads, so the name given here is
    /// the one a &lt;&lt;load Puller name&gt;&gt; command uses.
    /// </summary>
    static void Write(string name, string json) => File.WriteAllText(Application.dataPath + "/Choreography/" + name + ".json", json);

    /// <summary>
    /// One frame runs after the scene starts, before the Puller is looked up.
    /// </summary>
    static Puller Open() {
        Scenes.Start("Game");
        Host.Frame();
        return Find<Puller>();
    }

    /// <summary>
    /// Passes a Yarn command line straight to the scene's DialogueRunner, without running a
    /// dialogue node.
    /// </summary>
    static void Say(string line) => Find<DialogueRunner>().RunCommand(line);

    static AudioSource Voice() => GameObject.Find("Puller").GetComponent<AudioSource>();

    static string Scene() => SceneManager.GetActiveScene().name;

    [Fact]
    public void Load_plays_the_clip_and_sets_sprites_and_sends_actions_at_their_times() {
        Open();
        Say("<<load Puller talk>>");
        Host.Run(0.25f);
        Assert.True(Voice().isPlaying);
        Assert.Equal("line1", Voice().clip.name);
        Assert.Null(Image("char").sprite);
        Host.Run(0.5f);
        Assert.Equal("happy", Image("char").sprite.name);
        Assert.Null(Image("bg").sprite);
        Host.Run(2.25f);
        Assert.Equal(("street", "shut"), (Image("bg").sprite.name, Image("eye").sprite.name));
        Assert.Equal((1f, 1f), (Image("char").color.a, Image("eye").color.a));
        AudioSource wind = Find<Ambience>().GetComponents<AudioSource>()[1];
        Assert.True(wind.isPlaying);
        Assert.Equal("wind", wind.clip.name);
    }

    [Fact]
    public void Holding_Z_and_I_skips_the_rest() {
        Open();
        Say("<<load Puller talk>>");
        Host.Run(0.75f);
        Host.Press(KeyCode.Z, true);
        Host.Press(KeyCode.I, true);
        Host.Frame();
        Host.Release(KeyCode.Z);
        Host.Release(KeyCode.I);
        Assert.False(Voice().isPlaying);
        Host.Run(3);
        Assert.Null(Image("bg").sprite);
    }

    [Fact]
    public void Load_waits_for_a_nudge_still_playing() {
        Puller puller = Open();
        puller.SetNudgeable(true);
        Host.Run(30.1f);
        Say("<<load Puller talk>>");
        Host.Run(1);
        Assert.Equal("eager1", Voice().clip.name);
        Host.Run(1.5f);
        Assert.Equal("line1", Voice().clip.name);
    }

    [Fact]
    public void Unknown_file_clip_and_nudge_names_log_their_errors() {
        Write("lost", """{"clipName": "zzz", "actions": []}""");
        Open();
        Say("<<load Puller nothing>>");
        Say("<<load Puller lost>>");
        Say("<<SetNudge Puller nobody>>");
        Host.Run(0.1f);
        Assert.Contains("FILE NOT FOUND: nothing", Host.Logs);
        Assert.Contains("CLIP NOT FOUND:zzz", Host.Logs);
        Assert.Contains("NUDGE NOT FOUND", Host.Logs);
    }

    [Fact]
    public void FullAuto_nudges_at_30_and_60_seconds_and_counts_up_at_90_into_the_credits() {
        Puller puller = Open();
        Say("<<SetNudge Puller eager>>");
        puller.SetNudgeable(true);
        Host.Run(29.9f);
        Assert.False(Voice().isPlaying);
        Host.Run(0.2f);
        Assert.Equal("eager1", Voice().clip.name);
        Host.Run(30);
        Assert.Equal("eager2", Voice().clip.name);
        Host.Run(30);
        Assert.Equal("eagerCountUp", Voice().clip.name);
        Assert.Equal(Color.black, Image("Blackout").color);
        Host.Run(3);
        Assert.Equal(0, Find<Ambience>().GetComponent<AudioSource>().volume, 0.01);
        puller.PlayClip(Scenes.Clip("other", 1));
        Assert.Equal("eagerCountUp", Voice().clip.name);
        Host.Run(7.1f);
        Assert.Equal("Credits", Scene());
    }

    [Fact]
    public void ManualOnly_plays_only_nudge1_and_nudging_off_answers_with_postNudge() {
        Puller puller = Open();
        Say("<<SetNudge Puller calm>>");
        puller.SetNudgeable(true);
        puller.SetNudgeable(false);
        Assert.False(Voice().isPlaying);
        puller.SetNudgeable(true);
        Host.Run(30.1f);
        Assert.Equal("calm1", Voice().clip.name);
        Host.Run(62);
        Assert.False(Voice().isPlaying);
        Assert.Equal("calm1", Voice().clip.name);
        puller.SetNudgeable(false);
        Assert.True(Voice().isPlaying);
        Assert.Equal("calmPost", Voice().clip.name);
    }

    [Fact]
    public void Escape_counts_up_by_hand_into_the_credits_and_quit_opens_them_at_once() {
        Open();
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.Equal("eagerCountUpManual", Voice().clip.name);
        Assert.Equal(Color.black, Image("Blackout").color);
        Host.Run(9.9f);
        Assert.Equal("Game", Scene());
        Host.Run(0.2f);
        Assert.Equal("Credits", Scene());
        Open();
        Say("<<quit Puller>>");
        Host.Frame();
        Assert.Equal("Credits", Scene());
    }

    [Fact]
    public void Ambience_sets_the_volume_and_crossfades_to_a_named_clip() {
        Open();
        Ambience amb = Find<Ambience>();
        AudioSource[] sources = amb.GetComponents<AudioSource>();
        amb.TakeCommand("0.5");
        Host.Run(3);
        Assert.Equal(0.5, sources[0].volume, 0.01);
        amb.TakeCommand("wind");
        Host.Run(3);
        Assert.True(sources[1].isPlaying);
        Assert.Equal("wind", sources[1].clip.name);
        Assert.Equal(0.5, sources[1].volume, 0.01);
        Assert.Equal(0, sources[0].volume, 0.01);
        amb.TakeCommand("thunder");
        Host.Run(1);
        Assert.Equal("Clip not found!", Host.Logs[^1]);
        Assert.Equal(("wind", "rain"), (sources[1].clip.name, sources[0].clip.name));
        Assert.Equal(0.5, sources[1].volume, 0.01);
    }

    [Fact]
    public void SpriteSwitcher_commands_move_fade_scale_and_snap_the_image() {
        Open();
        SpriteSwitcher sw = GameObject.Find("char").GetComponent<SpriteSwitcher>();
        UnityEngine.UI.Image image = sw.GetComponent<UnityEngine.UI.Image>();
        RectTransform rect = (RectTransform)sw.transform;
        // A second Curtsy straight after the first still gives the same dip at 0.6 s and the
        // return to 0.
        sw.Animate("Curtsy");
        sw.Animate("Curtsy");
        Host.Run(0.6f);
        Assert.InRange(rect.anchoredPosition.y, -100, -80);
        Host.Run(4);
        Assert.Equal(0, rect.anchoredPosition.y, 0.5);
        sw.Animate("FadeIn");
        Host.Run(1.1f);
        Assert.Equal(1, image.color.a);
        sw.Animate("FadeOut");
        Host.Run(1.1f);
        Assert.Equal(0, image.color.a);
        sw.Animate("0.25");
        Host.Run(1.1f);
        Assert.Equal(0.25f, image.color.a);
        sw.Animate("ZoomIn");
        Host.Run(0.2f);
        Assert.Equal(1.1f, rect.localScale.x);
        sw.Animate("ZoomOut");
        Host.Run(0.2f);
        Assert.Equal(1, rect.localScale.x);
        // SnapIn shows at once, but SnapOut only shows on the third frame after it.
        sw.Animate("SnapIn");
        Assert.Equal(1, image.color.a);
        sw.Animate("SnapOut");
        Host.Frame();
        Host.Frame();
        Assert.Equal(1, image.color.a);
        Host.Frame();
        Assert.Equal(0, image.color.a);
        // A snap issued mid-fade wins: SnapOut during FadeIn ends at 0 and SnapIn during FadeOut
        // ends at 1.
        sw.Animate("FadeIn");
        Host.Run(0.5f);
        sw.Animate("SnapOut");
        Host.Run(1);
        Assert.Equal(0, image.color.a);
        sw.Animate("SnapIn");
        sw.Animate("FadeOut");
        Host.Run(0.5f);
        sw.Animate("SnapIn");
        Host.Run(1);
        Assert.Equal(1, image.color.a);
        sw.Animate("Curtsy");
        Host.Run(0.6f);
        Assert.InRange(rect.anchoredPosition.y, -100, -80);
    }
}
