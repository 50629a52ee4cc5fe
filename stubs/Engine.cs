// Stand-in for the Unity engine's objects and frame loop (not Unity's code): GameObjects with
// components, scripts called by name each frame, coroutines, Instantiate, Destroy and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;

        internal virtual bool Alive => !destroyed;

        public static implicit operator bool(Object obj) => obj is not null && obj.Alive;

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent = null) =>
            Engine.Instantiate(original, position, rotation, parent);

        /// <summary>
        /// Destroy casts to GameObject, so passing a component throws InvalidCastException here,
        /// while Unity removes just that component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => Engine.doomed.Add(((GameObject)obj, Engine.time + t));

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        internal Object Copy() => (Object)MemberwiseClone();
    }

    public class GameObject : Object {
        public string name;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        internal bool kept;
        internal List<Component> components = new();

        public GameObject(string name) {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        // Active when it and all its parents are.
        internal bool active => activeSelf && (transform.parent == null || transform.parent.gameObject.active);

        /// <summary>
        /// Only the flag changes: unlike Unity, no OnEnable or OnDisable is called.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(o => o.name == name);

        public static GameObject FindWithTag(string tag) => Engine.Active().FirstOrDefault(o => o.tag == tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        internal override bool Alive => !gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
    }

    public class Transform : Component {
        internal Transform parent;
        internal List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // The world position is the parent's plus the local one.
        public Vector3 position {
            // Unlike Unity, the parent's rotation and scale do not affect the world position.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        // Not turned by the parent's: no script needs it.
        public Quaternion rotation { get => localRotation; set => localRotation = value; }

        public void Translate(Vector3 translation) => localPosition += translation;

        public void Rotate(Vector3 eulers) => localRotation.eulerAngles += eulers;

        // Host: keeps the local values.
        public void SetParent(Transform newParent) {
            // Unity's SetParent(parent) keeps the world position instead.
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }
    }

    public class Camera : Component {
        public static Camera main => Engine.Active().Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    // Host: the frame loop, in frames of 0.02 s of game time, and the scene builders.
    public static class Engine {
        public const float dt = 0.02f;
        public static Action[] Scenes;
        internal static float time;
        internal static List<GameObject> objects = new();
        internal static List<(GameObject obj, float at)> doomed = new();
        static List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new();
        static int? sceneToLoad;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        public static void Reset() {
            objects.ToList().ForEach(Kill);
            doomed.Clear();
            routines.Clear();
            Physics2D.contacts.Clear();
            time = 0;
        }

        // Takes an object and its children out of the scene, to be cloned by Instantiate.
        public static GameObject Prefab(GameObject obj) {
            Tree(obj).ToList().ForEach(o => objects.Remove(o));
            return obj;
        }

        internal static void Load(int scene) => sceneToLoad = scene;

        public static void Step(float seconds) {
            for (int frame = Mathf.RoundToInt(seconds / dt); frame > 0; frame--) Frame();
        }

        static void Frame() {
            if (sceneToLoad is int scene) {
                sceneToLoad = null;
                objects.Where(o => !o.kept).ToList().ForEach(Kill);
                Scenes[scene]();
            }
            Scripts().ForEach(Awake);
            foreach (var script in Scripts().Where(s => !s.started && Live(s))) {
                script.started = true;
                Call(script, "Start");
            }
            // Each frame runs exactly one FixedUpdate before Update at the fixed 0.02 s. Unlike
            // Unity, no LateUpdate, OnEnable or OnDisable is ever called.
            foreach (var script in Scripts().Where(s => s.started)) if (Live(script)) Call(script, "FixedUpdate");
            Physics2D.Step(dt);
            foreach (var script in Scripts().Where(s => s.started)) if (Live(script)) Call(script, "Update");
            foreach (var r in routines.ToList()) {
                // Only a destroyed owner ends its coroutines; unlike Unity, deactivating the
                // owner's object does not stop them.
                if (r.owner && time < r.at - dt / 2) continue;
                routines.Remove(r);
                if (r.owner) Resume(r.owner, r.routine);
            }
            foreach (var d in doomed.Where(d => time >= d.at - dt / 2).ToList()) {
                doomed.Remove(d);
                Kill(d.obj);
            }
            Input.touches = new Touch[0];
            time += dt;
        }

        // Host: the scene's active objects.
        public static IEnumerable<GameObject> Active() => objects.Where(o => o.active);

        static List<MonoBehaviour> Scripts() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static bool Live(Component c) => c && c.gameObject.active;

        static IEnumerable<GameObject> Tree(GameObject obj) =>
            obj.transform.children.SelectMany(c => Tree(c.gameObject)).Prepend(obj);

        static void Awake(MonoBehaviour script) {
            if (script.awoken || !Live(script)) return;
            script.awoken = true;
            Call(script, "Awake");
        }

        // Calls a script's method, public or private, by name, if it has one.
        internal static void Call(MonoBehaviour script, string name, object arg = null) {
            var key = (script.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }

        // Runs a coroutine to its next yield; a WaitForSeconds resumes it that much later.
        internal static void Resume(MonoBehaviour owner, IEnumerator routine) {
            if (routine.MoveNext())
                routines.Add((owner, routine, time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
        }

        /// <summary>
        /// Unlike Unity, no OnDestroy is called on the killed objects' scripts.
        /// </summary>
        static void Kill(GameObject obj) {
            foreach (var o in Tree(obj).ToList()) {
                o.destroyed = true;
                objects.Remove(o);
            }
            obj.transform.SetParent(null);
        }

        // Copies the object with its children and components; references to parts of the
        // original point at the copy's parts. The copy's scripts wake at once.
        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) {
            var copies = new Dictionary<Object, Object>();
            var root = Clone(original as GameObject ?? ((Component)original).gameObject, copies);
            foreach (var script in copies.Values.OfType<MonoBehaviour>())
                foreach (var field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (field.GetValue(script) is Object value && copies.TryGetValue(value, out var copy)) field.SetValue(script, copy);
            root.transform.SetParent(parent);
            root.transform.position = position;
            root.transform.rotation = rotation;
            objects.AddRange(copies.Values.OfType<GameObject>());
            copies.Values.OfType<MonoBehaviour>().ToList().ForEach(Awake);
            return copies[original];
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> copies) {
            var obj = (GameObject)original.Copy();
            copies[original] = obj;
            obj.components = original.components.Select(c => {
                var copy = (Component)c.Copy();
                copy.gameObject = obj;
                return (Component)(copies[c] = copy);
            }).ToList();
            obj.transform.parent = null;
            obj.transform.children = new();
            foreach (var child in original.transform.children) Clone(child.gameObject, copies).transform.SetParent(obj.transform);
            return obj;
        }
    }
}
