/*
 * Checks the start-up scenes and some small components. It verifies that the Loader scene's music
 * object carries into MainMenu, that Menu defers its scene change and can quit, and how ClipNamer,
 * StatusText and EyeSpin behave. Those three are each added to a new object in the Credits scene
 * and stepped on the host clock. The constructor gives every test a fresh data path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Player;

public class StartTests {
    public StartTests() => Scenes.NewDataPath();

    [Fact]
    public void LoaderMusic_keeps_its_object_and_opens_MainMenu() {
        Scenes.Start("Loader");
        GameObject music = GameObject.Find("LoaderMusic");
        Host.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Same(music, GameObject.Find("LoaderMusic"));
        Assert.True(music.GetComponent<AudioSource>().isPlaying);
        Assert.NotNull(Find<Menu>());
    }

    [Fact]
    public void Menu_opens_the_named_scene_at_the_frames_end_and_quits() {
        Scenes.Start("Loader");
        Host.Frame();
        Menu menu = Find<Menu>();
        menu.LoadScene("Editor");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Host.Frame();
        Assert.Equal("Editor", SceneManager.GetActiveScene().name);
        Assert.NotSame(menu.gameObject, GameObject.Find("Menu"));
        Assert.NotNull(GameObject.Find("Markers"));
        Assert.NotNull(GameObject.Find("LoaderMusic"));
        menu.Quit();
        Assert.True(Host.Quitting);
    }

    [Fact]
    public void ClipNamer_logs_its_clips_instance_id() {
        Scenes.Start("Credits");
        ClipNamer namer = new GameObject("Namer").AddComponent<ClipNamer>();
        namer.clip = Scenes.Clip("line1", 5);
        Host.Frame();
        namer.GiveName();
        Assert.Equal(namer.clip.GetInstanceID().ToString(), Host.Logs[^1]);
    }

    [Fact]
    public void StatusText_shows_white_and_fades_after_two_quiet_seconds() {
        Scenes.Start("Credits");
        Text text = new GameObject("Status").AddComponent<Text>();
        StatusText status = text.gameObject.AddComponent<StatusText>();
        Host.Frame();
        status.ShowStatus("FIRST");
        Host.Run(1.5f);
        status.ShowStatus("SECOND");
        Assert.Equal(("SECOND", Color.white), (text.text, text.color));
        Host.Run(1.9f);
        Assert.Equal(Color.white, text.color);
        Host.Run(0.2f);
        Assert.InRange(text.color.a, 0.5f, 0.99f);
        Host.Run(3);
        Assert.InRange(text.color.a, 0, 0.01f);
    }

    [Fact]
    public void EyeSpin_ticks_past_and_turns_back_by_the_overshoot() {
        Scenes.Start("Credits");
        Transform eye = new GameObject("Eye").AddComponent<EyeSpin>().transform;
        Host.Frame();
        Host.Run(1);
        Assert.Equal(13, eye.eulerAngles.z);
        Host.Run(0.2f);
        Assert.Equal(10, eye.eulerAngles.z);
        Host.Run(0.85f);
        Assert.Equal(23, eye.eulerAngles.z);
    }
}
