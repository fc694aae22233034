// Stand-in for Yarn Spinner for Unity: YarnCommandAttribute, LocalizedLine, and the dialogue runner's
// part that runs one command line of a .yarn script.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Yarn.Unity {
    [AttributeUsage(AttributeTargets.Method)]
    public class YarnCommandAttribute : Attribute {
        public string Name { get; }
        public YarnCommandAttribute(string name) { Name = name; }
    }

    public class LocalizedLine { }

    public class DialogueRunner : MonoBehaviour {
        /// <summary>
        /// Runs "&lt;&lt;name object args…&gt;&gt;": calls the method marked [YarnCommand(name)] on the
        /// named object with the words converted to its parameters, as a coroutine when it returns one.
        /// </summary>
        public void RunCommand(string line) {
            string[] words = line.Trim('<', '>', ' ').Split(' ', StringSplitOptions.RemoveEmptyEntries);
            foreach (MonoBehaviour b in GameObject.Find(words[1])?.GetComponents<MonoBehaviour>() ?? new MonoBehaviour[0])
                foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.GetCustomAttribute<YarnCommandAttribute>()?.Name == words[0]) {
                        object[] args = m.GetParameters().Select((p, i) => Convert.ChangeType(words[i + 2], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                        object result;
                        try {
                            result = m.Invoke(b, args);
                        } catch (TargetInvocationException e) {
                            Host.Fail(e.InnerException);
                            return;
                        }
                        if (result is IEnumerator routine)
                            b.StartCoroutine(routine);
                        return;
                    }
            Debug.LogError("No command " + words[0] + " on " + words[1]);
        }
    }
}
