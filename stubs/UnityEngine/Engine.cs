// Stand-in for the Unity player loop: the scene's roots, the lifecycle calls (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy), the filling of serialized references with blank
// children, destruction at the end of the frame, and the frame loop that the host drives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<Component> registry = new List<Component>();
        private static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static DateTime lastFrame = DateTime.UtcNow;
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Register(Component c) { registry.Add(c); }
        internal static IEnumerable<Component> AllComponents() { return registry.Where(c => !c.destroyed).ToArray(); }
        internal static IEnumerable<GameObject> AllObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject r in roots.ToArray()) Walk(r, all);
            return all;
        }
        private static void Walk(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform t in go.transform.children.ToArray()) Walk(t.gameObject, all);
        }

        /// <summary>The root objects of the scene, in order.</summary>
        public static GameObject[] Roots { get { return roots.ToArray(); } }

        internal static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[key] = m;
            }
            return m;
        }

        /// <summary>Calls a method by name on one object, as Unity's messages do; an exception is logged.</summary>
        internal static object Call(object target, string name, object value = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null);
                if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb) Coroutines.Start(mb, e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }

        internal static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                FillReferences(b);
                Call(b, "Awake");
                pendingStart.Add(b);
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) CallEnable(b);
        }

        internal static void CallEnable(Behaviour b) { if (!b.enableCalled) { b.enableCalled = true; Call(b, "OnEnable"); } }
        internal static void CallDisable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Call(b, "OnDisable");
            if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && !c.destroyed && go.activeInHierarchy) Wake(b);
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.selfActive && go.activeInHierarchy) Activate(t.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b) CallDisable(b);
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.selfActive) Deactivate(t.gameObject);
        }

        /// <summary>Unity serializes the scene's references; here each null one becomes a blank child.</summary>
        private static void FillReferences(Component c)
        {
            // Unity leaves unset serialized references null; here each null GameObject or
            // non-abstract Component field gets a new active child named after the field, holding
            // that component. An object at autoDepth 3 fills nothing, so such children nest at
            // most three deep.
            if (c.gameObject.autoDepth > 2) return;
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                if (IsEngineType(t)) continue;
                foreach (FieldInfo f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract)) continue;
                    GameObject child = new GameObject(f.Name, false);
                    child.autoDepth = c.gameObject.autoDepth + 1;
                    child.transform.SetParent(c.transform, false);
                    object value = ft == typeof(GameObject) ? child : (object)child.AddComponent(ft);
                    f.SetValue(c, value);
                    child.SetActive(true);
                }
            }
        }

        internal static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine") || ns == "TMPro" || ns.StartsWith("DG.");
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            // HideInInspector fields count as unserialized here, though Unity still serializes
            // them.
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(HideInInspector))) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
                foreach (Component c in go.components.ToArray()) Kill(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else roots.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b) CallDisable(b);
                Kill(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void Kill(Component c)
        {
            if (c is Behaviour b && b.awoken) Call(b, "OnDestroy");
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            c.destroyed = true;
            registry.Remove(c);
        }

        /// <summary>Runs one frame: Start, Update, coroutines, tweens, LateUpdate, end-of-frame
        /// coroutines, then the destroyed objects go.</summary>
        public static void RunFrame()
        {
            DateTime now = DateTime.UtcNow;
            Time.Advance((float)(now - lastFrame).TotalSeconds);
            lastFrame = now;
            Input.BeginFrame();
            while (pendingStart.Count > 0)
            {
                Behaviour[] starting = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Behaviour b in starting)
                {
                    if (b.destroyed || b.started) continue;
                    if (!b.isActiveAndEnabled) { pendingStart.Add(b); continue; }
                    b.started = true;
                    Call(b, "Start");
                }
                if (pendingStart.All(b => !b.isActiveAndEnabled)) break;
            }
            // No FixedUpdate or OnGUI is called in this loop, unlike Unity.
            ForEachLive("Update");
            Coroutines.Step(false);
            DG.Tweening.DOTween.Tick(Time.deltaTime);
            ForEachLive("LateUpdate");
            Coroutines.Step(true);
            List<KeyValuePair<Object, float>> due = pendingDestroy.Where(p => p.Value <= Time.time).ToList();
            foreach (var p in due) { pendingDestroy.Remove(p); DestroyNow(p.Key); }
        }

        private static void ForEachLive(string method)
        {
            foreach (Component c in registry.ToArray())
                if (c is Behaviour b && b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, method);
        }

        /// <summary>Sends a message to every live MonoBehaviour (OnApplicationPause, OnApplicationQuit).</summary>
        public static void Broadcast(string method, object value = null)
        {
            foreach (Component c in registry.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) Call(mb, method, value);
        }
    }
}
