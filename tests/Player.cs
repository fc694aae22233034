// What a person does and sees in a scene: keys, texts, images, and the file the editor saves.
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Player {
    /// <summary>One key down for one frame, then a frame for the old markers to go.</summary>
    public static void Tap(KeyCode key) {
        Host.Press(key);
        Host.Frame();
        Host.Frame();
    }

    public static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    public static Image Image(string name) => GameObject.Find(name).GetComponent<Image>();

    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    public static string Saved(string file = "line1") => File.ReadAllText(Application.dataPath + "/Choreography/" + file + ".json");
}
