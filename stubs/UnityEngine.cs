// Stand-in for the Unity engine's object model and player loop: Object, GameObject, Component,
// Transform, Behaviour and MonoBehaviour with their life cycle, coroutines, Invoke, Destroy and
// Instantiate. Host is the engine's own part (loading a scene, running frames, taps, pause and
// quit), which the start and the tests drive. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null and is false as a bool, as in Unity.
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o is null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        private static bool IsNull(Object o) => o is null || o.m_destroyed;

        public static void Destroy(Object obj, float t = 0f) => Host.Destroy(obj, t);
        public static T Instantiate<T>(T original) where T : Object => Host.Instantiate(original, null);
        /// <summary>
        /// worldPositionStays is ignored and the clone keeps its local position under the parent,
        /// unlike Unity, which keeps the clone's world position when it is true.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Host.Instantiate(original, parent);
        public static T[] FindObjectsOfType<T>() where T : Object => Host.FindObjectsOfType<T>();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            Host.Register(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Host.ActivityChanged(this, !was);
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => m_components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform)
            {
                var found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            }

            // As in Unity, a RectTransform takes the place of the plain Transform.
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }

            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Host.Added(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            if (component is Transform t)
            {
                if (transform == null) m_components.Insert(0, t);
                else m_components[0] = t;
                transform = t;
            }
            else
            {
                m_components.Add(component);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        // No rotation, and a parent's scale does not reach its children's world position.
        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.position + localPosition;
            set => localPosition = m_parent == null ? value : value - m_parent.position;
        }

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);
            if (worldPositionStays) position = world;
        }

        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

        internal void ReplaceWith(Transform other)
        {
            other.localPosition = localPosition;
            other.localScale = localScale;
            other.m_children = m_children;
            foreach (var child in m_children) child.m_parent = other;
            if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(this)] = other;
            other.m_parent = m_parent;
            gameObject.Attach(other);
        }
    }

    public class RectTransform : Transform
    {
        // The anchors sit on the parent's pivot, so the anchored position is the local one.
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour b && gameObject.activeInHierarchy) Host.SetEnabled(b, value);
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.m_stopped = true;
        }

        // Stops only coroutines started by that method's name. This stand-in has no
        // StartCoroutine(string), so there are none.
        public void StopCoroutine(string methodName)
        {
        }

        public void Invoke(string methodName, float time) => Host.Invoke(this, methodName, time);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_stopped, m_done;
        internal double m_resumeTime;
        internal long m_resumeFrame;
        internal Coroutine m_waitFor;
    }

    /// <summary>
    /// The engine's own part: it loads scenes, runs frames and hands the player's taps, pointer,
    /// pause and quit to the game.
    /// </summary>
    public static class Host
    {
        // The game's own timers add up float frame steps, which can fall a hair short of the same
        // sum in this double clock. A wait that ends on such a tie resumes on the next frame, as
        // on a device, whose frame steps never add up to a tie.
        private const double Tie = 1e-4;

        private static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, double time)> s_invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<(Object target, double time)> s_destroys = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool s_loading, s_inFrame;
        private static int? s_pendingScene;
        private static long s_frame;

        internal static double time { get; private set; }

        /// <summary>
        /// The builder creates the scene's objects and sets their fields, as a scene file does.
        /// </summary>
        public static void RegisterScene(int index, Action build) => s_scenes[index] = build;

        /// <summary>
        /// Destroys every object, builds the scene, then runs Awake and OnEnable for each active
        /// behaviour in the order it was created. Called during a frame, it waits for the frame's
        /// end. Statics live on.
        /// </summary>
        public static void LoadScene(int index)
        {
            if (s_inFrame)
            {
                s_pendingScene = index;
                return;
            }

            foreach (var b in s_behaviours.ToList()) Sleep(b);
            foreach (var o in s_objects) Kill(o);
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();

            s_loading = true;
            try
            {
                s_scenes[index]();
            }
            finally
            {
                s_loading = false;
            }

            foreach (var b in s_behaviours.ToList())
            {
                if (!b.m_destroyed && b.gameObject.activeInHierarchy) Wake(b);
            }
        }

        /// <summary>
        /// One frame: Start for behaviours that have not started, Update, the coroutines and
        /// Invokes that are due, LateUpdate, then the destroys and the scene load that wait for
        /// the frame's end.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            s_frame++;
            Input.BeginFrame();
            s_inFrame = true;

            try
            {
                // Unity's player loop calls FixedUpdate and steps physics before Update; this loop
                // never calls FixedUpdate.
                foreach (var b in Running())
                {
                    if (b.m_started || !b.isActiveAndEnabled || b.m_destroyed) continue;
                    b.m_started = true;
                    Call(b, "Start");
                }

                foreach (var b in Running()) if (b.m_started && b.isActiveAndEnabled && !b.m_destroyed) Call(b, "Update");

                foreach (var c in s_coroutines.ToList())
                {
                    if (c.m_done || c.m_stopped || c.m_owner.m_destroyed) continue;
                    if (c.m_waitFor != null && !(c.m_waitFor.m_done || c.m_waitFor.m_stopped)) continue;
                    if (c.m_resumeFrame > s_frame || time < c.m_resumeTime + Tie) continue;
                    Step(c);
                }
                s_coroutines.RemoveAll(c => c.m_done || c.m_stopped);

                foreach (var invoke in s_invokes.ToList())
                {
                    if (time < invoke.time + Tie) continue;
                    s_invokes.Remove(invoke);
                    if (invoke.owner.m_destroyed) continue;
                    if (Method(invoke.owner.GetType(), invoke.method, 0) == null) Debug.LogError($"Trying to Invoke method: {invoke.owner.GetType().Name}.{invoke.method} couldn't be called.");
                    else Call(invoke.owner, invoke.method);
                }

                foreach (var b in Running()) if (b.m_started && b.isActiveAndEnabled && !b.m_destroyed) Call(b, "LateUpdate");
            }
            finally
            {
                s_inFrame = false;
                Input.EndFrame();
            }

            foreach (var d in s_destroys.ToList())
            {
                if (time < d.time + Tie) continue;
                s_destroys.Remove(d);
                DestroyNow(d.target);
            }

            if (s_pendingScene is int scene)
            {
                s_pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>
        /// Runs frames of the given step for the given game time.
        /// </summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (int i = 0, n = (int)Math.Round(seconds / deltaTime); i < n; i++) Frame(deltaTime);
        }

        /// <summary>
        /// The player's tap: the listeners run only while the button is interactable and active in
        /// the hierarchy.
        /// </summary>
        public static bool Tap(Button button)
        {
            if (!button || !button.interactable || !button.isActiveAndEnabled) return false;
            button.onClick.Invoke();
            return true;
        }

        /// <summary>
        /// The pointer, in screen pixels, and whether the first button is held.
        /// </summary>
        public static void SetPointer(bool pressed, Vector3 position) => Input.Set(pressed, position);

        public static void Pause(bool paused) => SendToAll("OnApplicationPause", paused);

        public static void Quit() => SendToAll("OnApplicationQuit");

        internal static void Register(GameObject gameObject) => s_objects.Add(gameObject);

        internal static void Added(Component component)
        {
            if (!(component is MonoBehaviour b)) return;
            s_behaviours.Add(b);
            if (!s_loading && b.gameObject.activeInHierarchy) Wake(b);
        }

        internal static void ActivityChanged(GameObject gameObject, bool active)
        {
            if (s_loading || gameObject.m_destroyed) return;
            foreach (var component in gameObject.m_components.ToList())
            {
                if (!(component is MonoBehaviour b)) continue;
                if (active) Wake(b);
                else Sleep(b);
            }
            foreach (Transform child in gameObject.transform)
            {
                if (child.gameObject.activeSelf) ActivityChanged(child.gameObject, active);
            }
        }

        internal static void SetEnabled(MonoBehaviour b, bool enabled)
        {
            if (s_loading || !b.m_awoken) return;
            if (enabled && !b.m_onEnableCalled)
            {
                b.m_onEnableCalled = true;
                Call(b, "OnEnable");
            }
            else if (!enabled && b.m_onEnableCalled)
            {
                b.m_onEnableCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }

            var coroutine = new Coroutine { m_owner = owner, m_routine = routine };
            s_coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => s_invokes.Add((owner, method, time + delay));

        internal static void Destroy(Object target, float delay)
        {
            if (target) s_destroys.Add((target, time + delay));
        }

        internal static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var active = s_objects.Where(o => !o.m_destroyed && (includeInactive || o.activeInHierarchy));
            if (typeof(T) == typeof(GameObject)) return active.Cast<T>().ToArray();
            return active.SelectMany(o => o.m_components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// Clones the object's GameObject with its children and components. References inside the
        /// clone point at the clone's own parts; references outside it stay.
        /// </summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";

            foreach (var copy in map.Values.OfType<Component>().Where(x => !(x is Transform)).ToList()) Remap(copy, map);

            clone.transform.SetParent(parent, false);

            if (!s_loading && clone.activeInHierarchy) ActivityChanged(clone, true);

            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            if (source.transform is RectTransform rect)
            {
                clone.AddComponent<RectTransform>();
                ((RectTransform)clone.transform).sizeDelta = rect.sizeDelta;
            }
            clone.activeSelf = source.activeSelf;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            map[source] = clone;
            map[source.transform] = clone.transform;

            foreach (var component in source.m_components.Skip(1))
            {
                // MemberwiseClone copies every field, private and non-serialized ones too, and
                // Remap gives fresh containers only to UnityEvents, arrays and generic lists, so
                // any other object a field holds stays shared with the original; Unity's
                // Instantiate copies only serialized fields and gives the clone its own
                // serializable objects.
                var copy = (Component)s_memberwiseClone.Invoke(component, null);
                if (copy is MonoBehaviour b)
                {
                    b.m_awoken = b.m_started = b.m_onEnableCalled = false;
                    s_behaviours.Add(b);
                }
                clone.Attach(copy);
                map[component] = copy;
            }

            foreach (Transform child in source.transform) CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);

            return clone;
        }

        private static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private static void Remap(Component copy, Dictionary<Object, Object> map)
        {
            object Map(object value) => value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value;

            for (var type = copy.GetType(); type != typeof(Behaviour) && type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(copy);
                    if (value is Events.UnityEvent e) field.SetValue(copy, e.Copy());
                    else if (value is Array array)
                    {
                        var copied = (Array)array.Clone();
                        for (int i = 0; i < copied.Length; i++) copied.SetValue(Map(copied.GetValue(i)), i);
                        field.SetValue(copy, copied);
                    }
                    else if (value is IList list && value.GetType().IsGenericType)
                    {
                        var copied = (IList)Activator.CreateInstance(value.GetType());
                        foreach (var item in list) copied.Add(Map(item));
                        field.SetValue(copy, copied);
                    }
                    else field.SetValue(copy, Map(value));
                }
            }
        }

        private static IEnumerable<MonoBehaviour> Running() => s_behaviours.ToList();

        private static void Wake(MonoBehaviour b)
        {
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.m_onEnableCalled && !b.m_destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_onEnableCalled = true;
                Call(b, "OnEnable");
            }
        }

        // A behaviour switched off: OnDisable, and its coroutines stop.
        private static void Sleep(MonoBehaviour b)
        {
            if (b.m_onEnableCalled)
            {
                b.m_onEnableCalled = false;
                Call(b, "OnDisable");
            }
            foreach (var c in s_coroutines) if (c.m_owner == b) c.m_stopped = true;
        }

        private static void DestroyNow(Object target)
        {
            if (target.m_destroyed) return;

            if (target is GameObject gameObject)
            {
                if (gameObject.activeInHierarchy) ActivityChanged(gameObject, false);
                gameObject.transform.m_parent?.m_children.Remove(gameObject.transform);
                Kill(gameObject);
                s_objects.RemoveAll(o => o.m_destroyed);
                s_behaviours.RemoveAll(b => b.m_destroyed);
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour b)
                {
                    Sleep(b);
                    if (b.m_awoken) Call(b, "OnDestroy");
                    s_behaviours.Remove(b);
                }
                component.gameObject.m_components.Remove(component);
                component.m_destroyed = true;
            }
            else
            {
                target.m_destroyed = true;
            }
        }

        // OnDestroy goes to the behaviours that have woken, as in the engine.
        private static void Kill(GameObject gameObject)
        {
            if (gameObject.m_destroyed) return;
            foreach (var component in gameObject.m_components.ToList())
            {
                if (component is MonoBehaviour b && b.m_awoken) Call(b, "OnDestroy");
            }
            gameObject.m_destroyed = true;
            foreach (var component in gameObject.m_components) component.m_destroyed = true;
            foreach (Transform child in gameObject.transform) Kill(child.gameObject);
        }

        private static void Step(Coroutine c)
        {
            try
            {
                if (!c.m_routine.MoveNext())
                {
                    c.m_done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.m_done = true;
                Debug.LogException(e);
                return;
            }

            c.m_resumeFrame = s_frame + 1;
            c.m_resumeTime = 0;
            c.m_waitFor = null;
            // Any other yielded value, a nested IEnumerator included, only waits one frame,
            // whereas Unity runs a yielded IEnumerator as a coroutine and resumes once it ends.
            switch (c.m_routine.Current)
            {
                case WaitForSeconds wait:
                    c.m_resumeTime = time + wait.m_Seconds;
                    break;
                case Coroutine other:
                    c.m_waitFor = other;
                    break;
            }
        }

        private static void SendToAll(string method, params object[] args)
        {
            foreach (var b in Running()) if (b.m_awoken && b.isActiveAndEnabled && !b.m_destroyed) Call(b, method, args);
        }

        private static MethodInfo Method(Type type, string name, int parameters)
        {
            if (s_methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            }
            return s_methods[(type, name)] = found;
        }

        // Like the engine, an exception in one behaviour goes to the log and the others go on.
        private static void Call(MonoBehaviour b, string name, params object[] args)
        {
            var method = Method(b.GetType(), name, args.Length);
            if (method == null) return;
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
