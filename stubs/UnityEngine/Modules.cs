// Stands in for Unity's engine API: input, 2D physics, animator, application, debug log and plain asset holders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public TouchPhase phase { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input {
        public static bool anyKeyDown { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public class Rigidbody2D : Component {
        public Vector2 velocity;

        public void AddForce(Vector2 force) {
            velocity += force * Time.deltaTime;
        }
    }

    /// <summary>
    /// This animator only records calls: the last trigger, the last played state and each parameter
    /// value set, with no state machine. Setting a parameter the controller lacks just adds it,
    /// where Unity logs a warning.
    /// </summary>
    public class Animator : Behaviour {
        public SortedDictionary<string, object> parameters = new();
        public string trigger;
        public string state;

        public void SetTrigger(string name) => trigger = name;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void Play(string stateName) => state = stateName;

        internal override Component Copy() {
            Animator copy = (Animator)base.Copy();
            copy.parameters = new(parameters);
            return copy;
        }
    }

    public class Sprite : Object { }

    public class Canvas : Behaviour {
        public float scaleFactor = 1;
    }

    public static class Application {
        private static string dataPath;

        public static event Action quitting;

        public static string persistentDataPath {
            get {
                dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "DefaultCompany", "TAG");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set => dataPath = value;
        }

        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug {
        private static readonly object console = new();

        public static void Log(object message) {
            lock (console) {
                Console.WriteLine(message);
            }
        }

        public static void LogError(object message) => Log("ERROR: " + message);
    }
}
