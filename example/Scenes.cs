// The scenes the project's scripts run in, built in code as their scene files would hold them. The
// example and the tests build them through these same methods.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Yarn.Unity;

public static class Scenes {
    static readonly string[][] targetSprites = { new[] { "neutral", "happy", "sad" }, new[] { "room", "street" }, new[] { "open", "shut" } };

    /// <summary>A fresh temporary Application.dataPath holding Choreography/.</summary>
    public static void NewDataPath() {
        Application.dataPath = Directory.CreateTempSubdirectory("assets").FullName;
        Directory.CreateDirectory(Application.dataPath + "/Choreography");
    }

    /// <summary>Starts the player on the named scene: Loader, MainMenu, Editor, Game or Credits.</summary>
    public static void Start(string scene) {
        Host.Scenes["Loader"] = Loader;
        Host.Scenes["MainMenu"] = MainMenu;
        Host.Scenes["Editor"] = Editor;
        Host.Scenes["Game"] = Game;
        Host.Start(scene);
    }

    public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    static Sprite[] Sprites(string[] names) => names.Select(n => new Sprite { name = n }).ToArray();

    static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static SpriteSwitcher Switcher(string name) => Add<Image>(name).gameObject.AddComponent<SpriteSwitcher>();

    public static void Loader() {
        AudioSource music = Add<AudioSource>("LoaderMusic");
        music.clip = Clip("theme", 120);
        music.Play();
        music.gameObject.AddComponent<LoaderMusic>();
    }

    public static void MainMenu() => Add<Menu>("Menu");

    /// <summary>
    /// The choreographer's screen: targets "char", "bg" and "eye" on a 5 s clip "line1". The objects
    /// that Choreograph finds come first, since ChorSpriteList takes its Text in Start.
    /// </summary>
    public static void Editor() {
        EventMarkerManager markers = Add<EventMarkerManager>("Markers");
        ((RectTransform)markers.transform).sizeDelta = new Vector2(800, 40);
        markers.prf_marker = new GameObject("Marker");
        markers.prf_marker.AddComponent<Image>();
        Add<Text>("Status").gameObject.AddComponent<StatusText>();
        Add<Text>("KeyList").gameObject.AddComponent<ChorSpriteList>();
        SpriteSwitcher character = Switcher("char"), background = Switcher("bg");
        Switcher("eye");
        AudioSource voice = Add<AudioSource>("Choreograph");
        voice.clip = Clip("line1", 5);
        Choreograph ch = voice.gameObject.AddComponent<Choreograph>();
        ch.toggle = Add<Toggle>("Play");
        ch.slide = Add<Slider>("Time");
        ch.timer = Add<Text>("Timer");
        ch.character = character;
        ch.background = background;
        string[][] actions = { new[] { "Curtsy", "FadeIn", "FadeOut" }, new[] { "FadeIn", "ZoomIn" }, new[] { "SnapIn", "SnapOut" } };
        ch.targets = new[] { "char", "bg", "eye" }.Select((t, i) =>
            new Choreograph.TargetProfile { target = t, sprites = Sprites(targetSprites[i]), actions = actions[i] }).ToArray();
        Add<Menu>("Menu");
    }

    /// <summary>
    /// The game: Puller plays the choreographies in Application.dataPath/Choreography, imported as
    /// TextAssets named after their files, with nudge sets "eager" (FullAuto) and "calm" (ManualOnly).
    /// </summary>
    public static void Game() {
        Image blackout = Add<Image>("Blackout");
        blackout.color = new Color(0, 0, 0, 0);
        SpriteSwitcher character = Switcher("char"), background = Switcher("bg");
        Switcher("eye");
        AudioSource rain = Add<AudioSource>("Ambience");
        rain.gameObject.AddComponent<AudioSource>();
        Ambience amb = rain.gameObject.AddComponent<Ambience>();
        amb.clips = new[] { "rain", "wind" }.Select(n => new Ambience.ClipInfo { name = n, clip = Clip(n, 60) }).ToArray();
        rain.clip = amb.clips[0].clip;
        rain.Play();
        Puller puller = Add<AudioSource>("Puller").gameObject.AddComponent<Puller>();
        puller.emergencyBlackout = blackout;
        puller.character = character.GetComponent<Image>();
        puller.background = background.GetComponent<Image>();
        puller.sprites = Sprites(targetSprites.SelectMany(s => s).ToArray());
        puller.clips = new[] { Clip("line1", 5) };
        puller.chors = Directory.GetFiles(Application.dataPath + "/Choreography", "*.json")
            .Select(f => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        puller.nudges = new[] { Nudge("eager", Puller.nudgeBehavior.FullAuto), Nudge("calm", Puller.nudgeBehavior.ManualOnly) };
        Add<DialogueRunner>("Dialogue");
    }

    static Puller.NudgeInfo Nudge(string name, Puller.nudgeBehavior behavior) => new Puller.NudgeInfo {
        name = name, behavior = behavior, nudge1 = Clip(name + "1", 2), nudge2 = Clip(name + "2", 2),
        postNudge = Clip(name + "Post", 2), countUpAuto = Clip(name + "CountUp", 10), countUpManual = Clip(name + "CountUpManual", 10)
    };
}
