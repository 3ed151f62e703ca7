// Stand-in for the Unity player loop (headless): the host (a start example or a test) drives frames with Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Object> assets = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        class InvokeEntry { public MonoBehaviour target; public string method; public float at; }

        #region Host
        // Folder under which Application's paths and PlayerPrefs live.
        public static string DataFolder { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "UnityData");

        // Exceptions thrown by the project's callbacks (Unity logs them and goes on).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void Step() { Step(1f / 60f); }

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            var live = Behaviours().Where(b => b.awoken && b.isActiveAndEnabled).ToList();
            foreach (var b in live)
                if (!b.started && Alive(b) && b.isActiveAndEnabled) { b.started = true; Message(b, "Start"); }
            // FixedUpdate and the physics step run exactly once per Step with the frame's
            // deltaTime, whereas Unity runs them zero or more times per frame at a fixed timestep.
            foreach (var b in live) if (Alive(b) && b.started && b.isActiveAndEnabled) Message(b, "FixedUpdate");
            Physics.StepAll(deltaTime);
            foreach (var b in live) if (Alive(b) && b.started && b.isActiveAndEnabled) Message(b, "Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (var b in live) if (Alive(b) && b.started && b.isActiveAndEnabled) Message(b, "LateUpdate");
            RunCoroutines(true);
            foreach (var d in toDestroy.Where(d => d.Value <= Time.time).ToList())
            {
                toDestroy.Remove(d);
                DestroyNow(d.Key);
            }
            Input.NextFrame();
        }

        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Step(deltaTime);
        }

        // Runs frames until done() holds or timeoutSeconds of real time pass; sleeps a little each frame so that background I/O can finish.
        public static bool RunUntil(Func<bool> done, float timeoutSeconds = 30f, float deltaTime = 1f / 60f)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Step(deltaTime);
                Thread.Sleep(1);
            }
            return true;
        }

        // Destroys every object and clears the loop's state (between tests).
        public static void Reset()
        {
            foreach (var go in gameObjects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            gameObjects.Clear();
            assets.Clear();
            toDestroy.Clear();
            invokes.Clear();
            Exceptions.Clear();
            Time.Reset();
            Input.Reset();
        }
        #endregion

        internal static void Register(GameObject go) { gameObjects.Add(go); }
        internal static void RegisterAsset(Object o) { assets.Add(o); }

        static bool Alive(Component c) { return !c.destroyed && c.gameObject != null && !c.gameObject.destroyed; }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return gameObjects.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();
        }

        internal static IEnumerable<Object> AllObjects(Type type, bool includeInactive)
        {
            foreach (var go in gameObjects.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
            }
            foreach (var a in assets.ToArray()) if (type.IsInstanceOfType(a) && !a.destroyed) yield return a;
        }

        #region Messages
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
            methods[(type, name)] = found;
            return found;
        }

        internal static object Call(object target, MethodInfo method, object[] args)
        {
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static void Message(Component c, string name)
        {
            if (!(c is MonoBehaviour mb)) return;
            var m = FindMethod(c.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            // Every message whose method returns an IEnumerator is run as a coroutine here, Awake,
            // OnEnable and Update included; Unity runs Start this way but not Awake or Update.
            if (Call(c, m, null) is IEnumerator routine && Alive(mb) && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine, name);
        }

        // Unity's serializer gives a new component's serialized fields their default values: "", empty arrays and lists, new events and [Serializable] objects.
        internal static void FillSerializedDefaults(object target)
        {
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || ft.IsInterface || typeof(Delegate).IsAssignableFrom(ft) || ft.GetConstructor(Type.EmptyTypes) == null) continue;
                    else if ((ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) || ft.Namespace == "UnityEngine.Events" || (ft.IsSerializable && ft.IsClass && !ft.IsGenericType && !(ft.Namespace ?? "").StartsWith("System"))) f.SetValue(target, Activator.CreateInstance(ft));
                }
        }

        internal static bool NeedsRectTransform(Type type)
        {
            var ui = typeof(Object).Assembly.GetType("UnityEngine.EventSystems.UIBehaviour");
            var canvas = typeof(Object).Assembly.GetType("UnityEngine.Canvas");
            return (ui != null && ui.IsAssignableFrom(type)) || (canvas != null && canvas.IsAssignableFrom(type));
        }
        #endregion

        #region Lifecycle
        internal static void Wake(GameObject go)
        {
            if (go.activeInHierarchy) ActivationChanged(go, true);
        }

        internal static void WakeComponent(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Message(c, "Awake");
            if (c is Behaviour b && b.enabled && Alive(c) && c.gameObject.activeInHierarchy) Message(c, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (active)
                {
                    if (!c.awoken) WakeComponent(c);
                    else if (c is Behaviour b && b.enabled) Message(c, "OnEnable");
                }
                else
                {
                    if (c.awoken && c is Behaviour b && b.enabled) Message(c, "OnDisable");
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled) { Message(b, enabled ? "OnEnable" : "OnDisable"); }

        internal static void ScheduleDestroy(Object obj, float at)
        {
            if (!toDestroy.Any(d => ReferenceEquals(d.Key, obj))) toDestroy.Add(new KeyValuePair<Object, float>(obj, at));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);
                DestroyTree(go);
                go.transform.SetParentRaw(null);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform destroys its whole GameObject here; Unity refuses to
                // destroy a Transform and logs an error instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c.awoken && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Message(c, "OnDisable");
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.awoken) Message(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.OnDestroyedByEngine();
                invokes.RemoveAll(i => ReferenceEquals(i.target, c));
            }
            else
            {
                obj.OnDestroyedByEngine();
                assets.Remove(obj);
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.awoken) Message(c, "OnDestroy");
                invokes.RemoveAll(i => ReferenceEquals(i.target, c));
            }
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.components) c.OnDestroyedByEngine();
            go.OnDestroyedByEngine();
            gameObjects.Remove(go);
        }
        #endregion

        #region Coroutines and Invoke
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var mb in Behaviours().ToList())
            {
                if (!Alive(mb) || !mb.gameObject.activeInHierarchy) continue;
                foreach (var c in mb.coroutines.ToArray())
                    if (!c.done && !c.Waiting(endOfFrame)) c.Advance();
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, at = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                if (!Alive(i.target) || !i.target.gameObject.activeInHierarchy) continue;
                invokes.Remove(i);
                var m = FindMethod(i.target.GetType(), i.method);
                if (m != null) Call(i.target, m, null);
            }
        }
        #endregion
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This is the sum of the simulated step sizes passed to Step, not wall-clock time since
        /// startup as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static partial class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.AllObjects(type, true).ToArray(); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.AllObjects(typeof(T), true).Cast<T>().ToArray(); }
    }
}
