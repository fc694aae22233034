// The start: does the Unity player's part and no more. It opens each scene as the player and the
// menu would, presses keys and sends dialogue commands as a person and a .yarn script would, and
// prints what a person would see. Debug lines print as they come.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Yarn.Unity;
using Object = UnityEngine.Object;

public static class Program {
    /// <summary>
    /// Keeps the last line printed under each key, so Note prints a line only when what it reports
    /// changes.
    /// </summary>
    static readonly Dictionary<string, string> seen = new Dictionary<string, string>();

    public static void Main() {
        // An empty Choreography folder, so the editor starts without line1.json and the game later
        // imports only what this run saved.
        Scenes.NewDataPath();
        Scenes.Start("Loader");
        Watch(0.1f);

        // MainMenu's button to the editor.
        Object.FindObjectOfType<Menu>().LoadScene("Editor");
        Watch(0.1f);
        foreach (KeyCode key in new[] { KeyCode.A, KeyCode.Keypad1, KeyCode.Space }) Key(key);
        Watch(1);
        Key(KeyCode.B);
        Watch(0.5f);
        Key(KeyCode.Keypad0);
        foreach (KeyCode key in new[] { KeyCode.Tab, KeyCode.A, KeyCode.Keypad0 }) Key(key);
        Watch(1);
        foreach (KeyCode key in new[] { KeyCode.Tab, KeyCode.B, KeyCode.Keypad0 }) Key(key);
        Watch(1);
        Key(KeyCode.A);
        Watch(2);
        Object.FindObjectOfType<Choreograph>().SaveAll();
        Watch(0.1f);
        string saved = Application.dataPath + "/Choreography/line1.json";
        Console.WriteLine("saved " + saved + ":\n" + File.ReadAllText(saved));

        Object.FindObjectOfType<Menu>().LoadScene("Game");
        Watch(0.1f);
        DialogueRunner dialogue = Object.FindObjectOfType<DialogueRunner>();
        // RunCommand finds the object named Puller and calls its method marked with the command's
        // name, with the remaining words as arguments.
        dialogue.RunCommand("<<SetNudge Puller eager>>");
        dialogue.RunCommand("<<load Puller line1>>");
        Watch(6);
        // The dialogue waits for the player's choice.
        Object.FindObjectOfType<Puller>().SetNudgeable(true);
        Watch(120);
    }

    static void Key(KeyCode key) {
        Host.Press(key);
        // Host.Press only queues the key for the next frame, so the timer printed here still shows
        // the time before the key takes effect.
        Console.WriteLine($"{Time.time,7:0.00}s  key {key}, timer {GameObject.Find("Timer").GetComponent<Text>().text}");
        // Watch's loop runs once for 1/64 s, so each key gets exactly one frame and its tap is
        // cleared before the next key.
        Watch(1f / 64);
    }

    static void Watch(float seconds) {
        // Each pass is one 1/64 s frame. Watch(0.1f) runs 7 frames (t from 0 to 6/64 = 0.094), and
        // the run ends early once Credits is the active scene.
        for (float t = 0; t < seconds && SceneManager.GetActiveScene().name != "Credits"; t += 1f / 64) {
            Host.Frame();
            Note("scene", "scene " + SceneManager.GetActiveScene().name);
            foreach (string name in new[] { "LoaderMusic", "Puller" }) {
                // A missing object gives null here, and Note skips null, so only objects in the
                // current scene print.
                AudioSource voice = GameObject.Find(name)?.GetComponent<AudioSource>();
                Note(name, voice == null ? null : name + (voice.isPlaying ? " plays " + voice.clip.name : " is silent"));
            }
            foreach (string name in new[] { "Status", "KeyList" })
                Note(name, GameObject.Find(name)?.GetComponent<Text>().text?.Replace("\n", " | "));
            foreach (string name in new[] { "char", "bg", "eye", "Blackout" }) {
                Image image = GameObject.Find(name)?.GetComponent<Image>();
                Note(name, image == null ? null : name + " shows " + (image.sprite?.name ?? "no sprite") + (image.color.a > 0.5f ? "" : ", hidden"));
            }
        }
    }

    static void Note(string key, string text) {
        // An object that vanishes and comes back with its old text prints nothing, because its
        // last text stays in seen.
        if (text == null || seen.GetValueOrDefault(key) == text)
            return;
        seen[key] = text;
        Console.WriteLine($"{Time.time,7:0.00}s  {text}");
    }
}
