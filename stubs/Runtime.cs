// Stand-in for the Unity engine's runtime services (Time, Debug, Application, JsonUtility) and its
// assets (Sprite, TextAsset as named placeholders). JsonUtility hands on to System.Text.Json.
using System.Text.Json;

namespace UnityEngine {
    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug {
        public static void Log(object message) => Host.Write(message?.ToString() ?? "Null");
        public static void LogError(object message) => Log(message);
        public static void LogErrorFormat(string format, params object[] args) => Log(string.Format(format, args));
    }

    public static class Application {
        /// <summary>Set by the host; Unity's editor gives the project's Assets folder.</summary>
        public static string dataPath;

        public static void Quit() => Host.Quitting = true;
    }

    public static class JsonUtility {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        public static string ToJson(object obj, bool prettyPrint) =>
            JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions(options) { WriteIndented = prettyPrint });
    }

    public class Sprite : Object { }

    public class TextAsset : Object {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
}
