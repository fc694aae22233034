// Stand-in for the Unity engine's objects and components (Object, GameObject, Component, Transform,
// RectTransform, Behaviour, MonoBehaviour and its coroutines): the members src/ calls, run by Host.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        static int lastId;
        int id = ++lastId;

        public virtual string name { get; set; }

        public int GetInstanceID() => id;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal Object Copy() {
            Object copy = (Object)MemberwiseClone();
            copy.id = ++lastId;
            return copy;
        }

        public static void Destroy(Object obj, float t = 0) => Host.destroys.Add((obj, Time.time + t));

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

        /// <summary>
        /// Only a GameObject can be cloned here: passing a component throws InvalidCastException,
        /// whereas Unity clones the component's GameObject and returns the copy's component. The
        /// copy also gets no children and its Awake waits for the next Frame, while Unity copies
        /// the hierarchy and calls Awake at once.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)((GameObject)(Object)original).Clone();

        public static T FindObjectOfType<T>() where T : Object => Host.objects.SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        /// <summary>Enters the loaded scene with a RectTransform as its transform.</summary>
        public GameObject(string name) {
            this.name = name;
            Host.objects.Add(this);
            AddComponent<RectTransform>();
        }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        Component Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
                Host.added.Add(b);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>
        /// Matches the exact name only, whereas Unity's Find also reads a name containing '/' as a
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(o => o.name == name);

        internal GameObject Clone() {
            GameObject copy = new GameObject(name + "(Clone)");
            copy.components.Clear();
            foreach (Component c in components)
                copy.Attach((Component)c.Copy());
            copy.transform.parent = null;
            copy.transform.children = new List<Transform>();
            return copy;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();
        /// <summary>
        /// A plain field that does not follow the parent, unlike Unity's world-space position.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;

        public void SetParent(Transform p) {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        /// <summary>Turns about the Z axis only, kept in 0..360 as Unity reports it.</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle) =>
            eulerAngles.z = ((eulerAngles.z + axis.z * angle) % 360 + 360) % 360;
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        /// <summary>
        /// Always centred and sized by sizeDelta alone; in Unity the rect depends on the pivot and
        /// the anchors, and equals sizeDelta only when the anchors coincide.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component { }

    /// <summary>Awake, Start and Update are found by name and called by Host.Frame.</summary>
    public class MonoBehaviour : Behaviour {
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, due = Time.time + time, every = repeatRate });

        public void CancelInvoke() => Host.invokes.RemoveAll(i => i.owner == this);

        /// <summary>Runs to the first yield at once.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Host.routines.Add(c);
            c.Step();
            return c;
        }

        /// <summary>Starts the named method of this behaviour, with one argument or none.</summary>
        public Coroutine StartCoroutine(string methodName, object value = null) {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Coroutine c = StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
            c.method = methodName;
            return c;
        }

        public void StopCoroutine(IEnumerator routine) => Host.routines.RemoveAll(c => c.routine == routine);

        /// <summary>Stops only this behaviour's coroutines started by that name.</summary>
        public void StopCoroutine(string methodName) => Host.routines.RemoveAll(c => c.owner == this && c.method == methodName);
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal object waiting;
        internal float resumeAt;
        internal int frame;

        internal void Step() {
            try {
                if (!routine.MoveNext()) {
                    Host.routines.Remove(this);
                    return;
                }
            } catch (System.Exception e) {
                Host.Fail(e);
                Host.routines.Remove(this);
                return;
            }
            waiting = routine.Current;
            frame = Host.frame;
            if (waiting is WaitForSeconds w)
                resumeAt = Time.time + w.seconds;
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }
}
