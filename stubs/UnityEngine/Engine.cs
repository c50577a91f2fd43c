// Stands in for Unity's engine API: MonoBehaviour, coroutines and the frame loop that Unity's player runs, driven by the stand-in player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class MonoBehaviour : Behaviour {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new() { owner = this, routine = routine };
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine) {
            Engine.coroutines.ForEach(c => c.done |= c.routine == routine);
        }

        public void StopCoroutine(Coroutine coroutine) {
            coroutine.done = true;
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            Engine.invokes.Add(new() { owner = this, method = methodName, next = Engine.clock + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName) {
            Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }

        internal void Call(string method) {
            MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Engine.Catch(() => info?.Invoke(this, null) != null);
        }

        internal override Component Copy() {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.started = false;
            return copy;
        }
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal double resumeAt;
        internal long resumeFrame;

        internal void Step() {
            Engine.coroutines.Remove(this);
            done = done || owner.destroyed || !Engine.Catch(routine.MoveNext);
            if (!done) {
                resumeFrame = Engine.frame + 1;
                // Any yielded value other than WaitForSeconds, a nested coroutine or IEnumerator
                // included, resumes on the next frame, unlike Unity, which waits for a yielded
                // coroutine to finish.
                resumeAt = routine.Current is WaitForSeconds wait ? Engine.clock + wait.seconds : 0;
                Engine.coroutines.Add(this);
            }
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public static class Engine {
        internal static readonly List<GameObject> roots = new();
        internal static readonly List<GameObject> toDestroy = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<Invocation> invokes = new();
        internal static double clock;
        internal static long frame;

        internal class Invocation {
            internal MonoBehaviour owner;
            internal string method;
            internal double next;
            internal float rate;
        }

        internal static bool Catch(Func<bool> call) {
            try {
                return call();
            } catch (Exception exception) {
                Debug.LogError((exception as TargetInvocationException)?.InnerException ?? exception);
                return false;
            }
        }

        public static IEnumerable<GameObject> SceneObjects() {
            List<GameObject> found = new();
            foreach (GameObject root in roots.ToArray()) {
                Collect(root, found);
            }
            return found;
        }

        private static void Collect(GameObject gameObject, List<GameObject> found) {
            if (!gameObject.activeSelf || gameObject.destroyed) {
                return;
            }
            found.Add(gameObject);
            foreach (Transform child in gameObject.transform) {
                Collect(child.gameObject, found);
            }
        }

        public static void MakePrefab(GameObject prefab) {
            roots.Remove(prefab);
        }

        public static void Frame(float deltaTime) {
            frame++;
            clock += deltaTime;
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> behaviours = new();
            foreach (GameObject gameObject in SceneObjects()) {
                foreach (Component component in gameObject.components.ToArray()) {
                    if (component is MonoBehaviour behaviour && behaviour.enabled) {
                        behaviours.Add(behaviour);
                    } else if (component is Rigidbody2D body) {
                        // A body moves by velocity times the frame time once per frame, with no
                        // gravity, mass or collisions, unlike Unity's 2D physics, which steps at
                        // fixed intervals and applies gravity by default.
                        body.transform.position += (Vector3)(body.velocity * deltaTime);
                    }
                }
            }
            // Of Unity's message methods only Start, Update and OnDisable are ever called here,
            // whereas Unity also sends Awake, OnEnable, FixedUpdate, LateUpdate and OnDestroy.
            foreach (MonoBehaviour behaviour in behaviours) {
                if (!behaviour.started && !behaviour.destroyed) {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours) {
                if (!behaviour.destroyed) {
                    behaviour.Call("Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray()) {
                if (frame >= coroutine.resumeFrame && clock >= coroutine.resumeAt - 1e-6) {
                    coroutine.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (Invocation invocation in invokes.ToArray()) {
                while (invokes.Contains(invocation) && clock >= invocation.next - 1e-6 && !invocation.owner.destroyed) {
                    invocation.next += invocation.rate;
                    invocation.owner.Call(invocation.method);
                }
            }
            invokes.RemoveAll(i => i.owner.destroyed);
            EndOfFrame();
            Input.anyKeyDown = false;
            Input.touches = new Touch[0];
        }

        internal static void EndOfFrame() {
            while (toDestroy.Count > 0) {
                GameObject gameObject = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (!gameObject.destroyed) {
                    Remove(gameObject, true);
                    gameObject.transform.SetParent(null);
                    roots.Remove(gameObject);
                }
            }
            // Every root is removed on a scene change, so nothing carries over, whereas Unity
            // keeps objects marked DontDestroyOnLoad.
            if (SceneManagement.SceneManager.Activation() is Action build) {
                foreach (GameObject root in roots.ToArray()) {
                    Remove(root, true);
                }
                roots.Clear();
                coroutines.Clear();
                invokes.Clear();
                build();
            }
        }

        private static void Remove(GameObject gameObject, bool enabled) {
            enabled &= gameObject.activeSelf;
            foreach (Transform child in gameObject.transform) {
                Remove(child.gameObject, enabled);
            }
            foreach (Component component in gameObject.components) {
                if (enabled && component is MonoBehaviour behaviour && behaviour.enabled) {
                    behaviour.Call("OnDisable");
                }
                component.destroyed = true;
            }
            gameObject.destroyed = true;
        }
    }
}
