// Stand-in for the Unity engine (UnityEngine): its object model (Object, GameObject, Component, Transform,
// MonoBehaviour), coroutines and the frame loop, with only the members that the game's scripts call and the
// few that a host (the example program) needs to build scenes and prefabs and to run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        // Clones the whole hierarchy; fields that point into it point into the clone.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            // Casts to GameObject, so a component passed in throws here, whereas Unity clones a
            // component's whole object.
            GameObject clone = Clone(((GameObject)original).transform, null, map);
            clone.name = original.name + "(Clone)";
            foreach (Component copy in map.Values.OfType<Component>())
                for (Type type = copy.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(copy) is Object value && map.TryGetValue(value, out Object inClone))
                            field.SetValue(copy, inClone);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // Only OnEnable is sent to the copies, at once; Awake never runs, whereas Unity calls
            // Awake then OnEnable during Instantiate.
            foreach (MonoBehaviour behaviour in Engine.Behaviours(clone.transform))
            {
                behaviour.enabledOnce = true;
                behaviour.Call("OnEnable");
            }
            return clone;
        }

        static GameObject Clone(Transform source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.gameObject.tag };
            go.SetActive(source.gameObject.activeSelf);
            map[source.gameObject] = go;
            map[source] = go.transform;
            go.transform.localPosition = source.localPosition;
            go.transform.localRotation = source.localRotation;
            go.transform.localScale = source.localScale;
            if (parent != null) go.transform.SetParent(parent);
            foreach (Component component in source.gameObject.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)component.MemberwiseClone();
                copy.gameObject = go;
                copy.Cloned();
                go.components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.children)
                Clone(child, go.transform, map);
            return go;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0); }

        public static void Destroy(Object obj, float t)
        {
            if (obj) Engine.destroys.Add((obj, Time.now + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                // Destroyed components stay in the list, so GetComponent can still return one,
                // which tests as false. Unity drops them and sends OnDisable and OnDestroy, which
                // this stub never sends.
                foreach (Component component in go.components) component.destroyed = true;
                go.transform.SetParent(null);
            }
            obj.destroyed = true;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        // A new object stands at the root of the scene that is loaded.
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(transform);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Only sets the flag, whereas Unity sends OnEnable or OnDisable to the behaviours when
        /// activity changes.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake or OnEnable here; the next Frame sends OnEnable, whereas Unity calls both
            // during AddComponent.
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
                received |= behaviour.Call(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Console.WriteLine("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name) { return Engine.Objects().FirstOrDefault(g => g.name == name); }
        /// <summary>
        /// An undefined tag just finds nothing here, whereas Unity throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return Engine.Objects().FirstOrDefault(g => g.tag == tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Objects().Where(g => g.tag == tag).ToArray(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        internal virtual void Cloned() { }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // Keeps the local position and rotation: they are now relative to the new parent.
        public void SetParent(Transform newParent)
        {
            // Unity's SetParent keeps the world position by default instead.
            if (parent != null) parent.children.Remove(this);
            else Engine.roots.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else if (!destroyed) Engine.roots.Add(this);
        }

        public Vector3 position
        {
            // Parent scale is ignored, unlike Unity, where a scaled parent stretches its
            // children's positions.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }
        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
        public void LookAt(Transform target) { LookAt(target.position); }
        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        /// <summary>
        /// Only direct children by exact name; Unity also accepts a slash-separated path.
        /// </summary>
        public Transform Find(string n) { return children.FirstOrDefault(c => c.name == n); }
        public Transform FindChild(string n) { return Find(n); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class MonoBehaviour : Component
    {
        internal bool enabledOnce, started;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Runs the coroutine at once up to its first yield.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Step()) Engine.coroutines.Add(coroutine);
            return coroutine;
        }

        internal override void Cloned() { enabledOnce = started = false; }

        // Calls the message of that name whatever its access; false when this behaviour has none.
        internal bool Call(string message, object value = null)
        {
            var key = (GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo method))
                methods[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return false;
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            return true;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int frame;

        // Runs to the next yield; false when the coroutine has ended.
        internal bool Step()
        {
            frame = Engine.frame;
            if (!routine.MoveNext()) return false;
            // Only WaitForSeconds delays. Anything else, including a nested Coroutine that Unity
            // would wait for, resumes next frame.
            resumeAt = routine.Current is WaitForSeconds wait ? Time.now + wait.seconds : Time.now;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // The frame loop that Unity runs, and the scenes that the host registers.
    public static class Engine
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string scene;
        public static bool quit;
        internal static int frame;
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        internal static KeyCode keyDown;
        internal static string sceneToLoad;
        internal static AsyncOperation loading;

        // Keeps an object outside the scene, as a prefab: it does not run, Find does not see it, it outlives loads.
        public static GameObject Prefab(GameObject go)
        {
            roots.Remove(go.transform);
            return go;
        }

        public static void LoadScene(string name)
        {
            foreach (Transform root in roots.ToList()) Object.DestroyNow(root.gameObject);
            coroutines.Clear();
            destroys.Clear();
            Physics.contacts.Clear();
            loading = null;
            scene = name;
            scenes[name]();
        }

        internal static IEnumerable<GameObject> Objects()
        {
            var stack = new Stack<Transform>(Enumerable.Reverse(roots));
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.destroyed || !t.gameObject.activeSelf) continue;
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        internal static IEnumerable<MonoBehaviour> Behaviours(Transform root)
        {
            return root.gameObject.components.OfType<MonoBehaviour>()
                .Concat(root.children.Where(c => c.gameObject.activeSelf).SelectMany(Behaviours));
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.gameObject.activeInHierarchy; }

        // One frame: Start, FixedUpdate, the physics step, Update, coroutines, then the destroys that are due.
        public static void Frame(KeyCode key = KeyCode.None)
        {
            keyDown = key;
            frame++;
            // A fixed 0.02 per frame with one FixedUpdate each, even at timeScale 0, when Unity
            // runs no FixedUpdate. LateUpdate is never sent.
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.now += Time.deltaTime;
            List<MonoBehaviour> behaviours = Objects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.enabledOnce))
            {
                b.enabledOnce = true;
                b.Call("OnEnable");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started && Live(b)))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(Live)) b.Call("FixedUpdate");
            Physics.Step(Time.deltaTime);
            foreach (MonoBehaviour b in behaviours.Where(Live)) b.Call("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!Live(c.owner)) coroutines.Remove(c);
                else if (c.frame < frame && Time.now + 1e-4 >= c.resumeAt && !c.Step()) coroutines.Remove(c);
            }
            foreach (var due in destroys.Where(d => Time.now + 1e-4 >= d.at).ToList())
            {
                destroys.Remove(due);
                Object.DestroyNow(due.obj);
            }
            keyDown = KeyCode.None;
            if (loading != null && (loading.progress += 0.25f) >= 1)
            {
                loading.isDone = true;
                sceneToLoad = loading.scene;
            }
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
        }
    }
}
