// Stands in for Unity's engine API: objects, game objects, components and transforms, with only what the scripts and the player use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();
        private static Object Live(Object o) => o is null || o.destroyed ? null : o;

        public static GameObject Instantiate(GameObject original, Transform parent) {
            Dictionary<Object, Object> map = new();
            GameObject clone = original.Clone(map);
            clone.name = original.name + "(Clone)";
            foreach (Object copy in map.Values) {
                for (Type type = copy.GetType(); type != typeof(Object); type = type.BaseType) {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (field.GetValue(copy) is Object value && map.TryGetValue(value, out Object counterpart)) {
                            field.SetValue(copy, counterpart);
                        }
                    }
                }
            }
            clone.transform.SetParent(parent);
            return clone;
        }

        /// <summary>
        /// The rotation argument is ignored in this stub, so the clone keeps the original's
        /// orientation, whereas Unity applies the given rotation.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) {
            GameObject clone = Instantiate(original, parent);
            clone.transform.position = position;
            return clone;
        }

        /// <summary>
        /// Destroying a component queues its whole game object in this stub, unlike Unity, which
        /// removes only that component.
        /// </summary>
        public static void Destroy(Object obj) {
            Engine.toDestroy.Add(obj is Component component ? component.gameObject : (GameObject)obj);
        }

        public static T FindObjectOfType<T>() where T : Object {
            foreach (GameObject gameObject in Engine.SceneObjects()) {
                if (gameObject.GetComponent<T>() is T found) {
                    return found;
                }
            }
            return null;
        }
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public Transform transform;
        internal readonly List<Component> components = new();
        private bool active = true;

        public GameObject(string name, params Type[] componentTypes) {
            this.name = name;
            transform = Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.roots.Add(this);
            foreach (Type type in componentTypes) {
                if (type != typeof(RectTransform)) {
                    AddComponent(type);
                }
            }
        }

        private GameObject() { }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;
        public bool CompareTag(string value) => tag == value;

        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component Attach(Component component) {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T GetComponentInChildren<T>() {
            T found = GetComponent<T>();
            foreach (Transform child in transform) {
                if (found == null && child.gameObject.activeSelf) {
                    found = child.gameObject.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        public static GameObject Find(string name) {
            foreach (GameObject gameObject in Engine.SceneObjects()) {
                if (gameObject.name == name) {
                    return gameObject;
                }
            }
            return null;
        }

        internal GameObject Clone(Dictionary<Object, Object> map) {
            GameObject clone = new() { name = name, tag = tag, active = active };
            map[this] = clone;
            foreach (Component component in components) {
                Component copy = component.Copy();
                map[component] = copy;
                clone.Attach(copy);
            }
            clone.transform = (Transform)map[transform];
            foreach (Transform child in transform) {
                child.gameObject.Clone(map).transform.SetParent(clone.transform);
            }
            return clone;
        }
    }

    public class Component : Object {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string value) => gameObject.CompareTag(value);

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component, IEnumerable {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }
        private List<Transform> children = new();

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        /// <summary>
        /// The world position here only adds the parents' local positions and ignores their
        /// rotation and scale, which Unity's position takes into account.
        /// </summary>
        public Vector3 position {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// This stub keeps localPosition unchanged, so the world position can shift, whereas
        /// Unity's SetParent by default adjusts it to keep the world position.
        /// </summary>
        public void SetParent(Transform newParent) {
            if (parent != null) {
                parent.children.Remove(this);
            } else {
                Engine.roots.Remove(gameObject);
            }
            parent = newParent;
            if (parent != null) {
                parent.children.Add(this);
            } else {
                Engine.roots.Add(gameObject);
            }
        }

        internal override Component Copy() {
            Transform copy = (Transform)base.Copy();
            copy.children = new();
            copy.parent = null;
            return copy;
        }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta = new(100, 100);
        public Vector2 anchoredPosition;

        public Rect rect => new() { xMin = -sizeDelta.x / 2, xMax = sizeDelta.x / 2, yMin = -sizeDelta.y / 2, yMax = sizeDelta.y / 2 };
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute {
        public string fileName;
        public string menuName;
    }
}
