// Stand-in for the Unity player's loop: the host's part that the example and the tests drive. One
// static world; each Frame runs Awake/Start, Update, Invoke, coroutines, audio, destroys and scene
// loads in Unity's order. Nothing is drawn and no sound is made.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Host {
        internal class Invocation {
            internal MonoBehaviour owner;
            internal string method;
            internal float due, every;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> added = new List<MonoBehaviour>(), behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), taps = new HashSet<KeyCode>();
        internal static bool mouseUp;
        internal static Vector2 scroll;
        internal static string activeScene, pendingScene;
        internal static int frame;

        /// <summary>Builds each scene's objects in code, by scene name, as a scene file would hold them.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        /// <summary>Every Debug line and script exception, in order.</summary>
        public static readonly List<string> Logs = new List<string>();
        /// <summary>Set by Application.Quit: the player's loop ends.</summary>
        public static bool Quitting;

        /// <summary>Starts the player afresh with the named scene.</summary>
        public static void Start(string scene) {
            objects.Clear(); added.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear();
            down.Clear(); held.Clear(); taps.Clear(); Logs.Clear();
            Quitting = mouseUp = false;
            scroll = default;
            pendingScene = null;
            Time.time = 0;
            Open(scene);
        }

        /// <summary>The key goes down in the next frame and is held until Release, or only for that frame.</summary>
        public static void Press(KeyCode key, bool hold = false) {
            down.Add(key);
            held.Add(key);
            if (!hold)
                taps.Add(key);
        }

        public static void Release(KeyCode key) => held.Remove(key);

        /// <summary>The left mouse button comes up in the next frame.</summary>
        public static void ReleaseMouse() => mouseUp = true;

        public static void Scroll(float y) => scroll = new Vector2(0, y);

        /// <summary>Frames of dt seconds for the given time; 1/64 s adds up without rounding.</summary>
        public static void Run(float seconds, float dt = 1f / 64) {
            for (float t = dt / 2; t < seconds && !Quitting; t += dt)
                Frame(dt);
        }

        public static void Frame(float dt = 1f / 64) {
            frame++;
            Time.deltaTime = dt;
            Time.time += dt;
            MonoBehaviour[] starting = added.ToArray();
            added.Clear();
            // Awake runs here, at the start of the frame after the component was added, whereas
            // Unity calls Awake during AddComponent itself.
            foreach (MonoBehaviour b in starting)
                Call(b, "Awake");
            foreach (MonoBehaviour b in starting)
                Call(b, "Start");
            behaviours.AddRange(starting);
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (behaviours.Contains(b))
                    Call(b, "Update");
            foreach (Invocation i in invokes.Where(i => i.due <= Time.time).ToArray()) {
                if (!invokes.Contains(i))
                    continue;
                if (i.every > 0)
                    i.due += i.every;
                else
                    invokes.Remove(i);
                Call(i.owner, i.method);
            }
            // A coroutine that yields anything but null, WaitForSeconds or WaitForEndOfFrame is
            // never resumed here, whereas Unity also waits on a yielded Coroutine and resumes once
            // it finishes.
            Resume(c => c.waiting == null ? c.frame < frame : c.waiting is WaitForSeconds && c.resumeAt <= Time.time);
            Resume(c => c.waiting is WaitForEndOfFrame);
            foreach (AudioSource s in objects.SelectMany(o => o.GetComponents<AudioSource>()).ToArray())
                s.Advance(dt);
            Object[] due = destroys.Where(d => d.due <= Time.time).Select(d => d.obj).Distinct().ToArray();
            destroys.RemoveAll(d => d.due <= Time.time);
            foreach (Object o in due)
                Remove(o);
            if (pendingScene != null) {
                // Each object's own kept flag decides, so a child of an object passed to
                // DontDestroyOnLoad is removed here, while Unity keeps the whole hierarchy of such
                // a root.
                foreach (GameObject o in objects.Where(o => !o.kept).ToArray())
                    Remove(o);
                Open(pendingScene);
            }
            down.Clear();
            held.ExceptWith(taps);
            taps.Clear();
            mouseUp = false;
            scroll = default;
        }

        static void Open(string scene) {
            activeScene = scene;
            pendingScene = null;
            if (Scenes.TryGetValue(scene, out Action build))
                build();
        }

        static void Resume(Func<Coroutine, bool> ready) {
            foreach (Coroutine c in routines.Where(ready).ToArray())
                if (routines.Contains(c))
                    c.Step();
        }

        static void Call(MonoBehaviour target, string method) {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try {
                m?.Invoke(target, null);
            } catch (TargetInvocationException e) {
                Fail(e.InnerException);
            }
        }

        internal static void Fail(Exception e) => Write(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        internal static void Write(string line) {
            Console.WriteLine(line);
            Logs.Add(line);
        }

        static void Remove(Object obj) {
            if (obj is Component c) {
                c.gameObject.components.Remove(c);
                Drop(c);
                return;
            }
            GameObject g = (GameObject)obj;
            if (!objects.Remove(g))
                return;
            foreach (Transform child in g.transform.children.ToArray())
                Remove(child.gameObject);
            g.transform.SetParent(null);
            foreach (Component part in g.components)
                Drop(part);
        }

        static void Drop(Component c) {
            added.Remove(c as MonoBehaviour);
            behaviours.Remove(c as MonoBehaviour);
            routines.RemoveAll(r => r.owner == c);
            invokes.RemoveAll(i => i.owner == c);
        }
    }
}
