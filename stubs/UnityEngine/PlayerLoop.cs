// Stand-in for the Unity player's loop: the objects of the loaded scene, their messages in Unity's order,
// Instantiate's cloning, activation, Destroy, coroutines, Invoke, and the scene switch. The host calls RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>
        /// Every frame moves the clock on by exactly this step, while in Unity deltaTime follows
        /// the real time the last frame took.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static int building, suspended;
        static float fixedAccumulator;
        internal static int frame;

        /// <summary>Runs after each fixed step (the physics stand-in hooks in here).</summary>
        public static event Action FixedStep;
        /// <summary>Runs after LateUpdate, before the end of the frame (the visibility stand-in hooks in here).</summary>
        public static event Action FrameEnd;
        public static bool QuitRequested { get; internal set; }

        class Invocation { public MonoBehaviour target; public string method; public float at, repeat; }

        /// <summary>The live objects of the scene and those kept across loads, in creation order.</summary>
        public static IEnumerable<GameObject> Objects() =>
            objects.Where(go => !go.destroyed && !IsTemplate(go)).ToList();

        internal static bool IsTemplate(GameObject go)
        {
            Transform t = go.transform;
            while (t.parentTransform is not null) t = t.parentTransform;
            return t.owner.isTemplate;
        }

        static bool Live(GameObject go) => building == 0 && suspended == 0 && !IsTemplate(go);

        /// <summary>Marks a builder's object as a prefab template: never part of the scene, no messages.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.isTemplate = true;
            foreach (Component c in go.GetComponentsInChildren<Component>(true)) FillSerializedDefaults(c);
            return go;
        }

        /// <summary>Destroys every object and forgets all state (a fresh player, as between test runs).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) foreach (Object o in go.components.Append<Object>(go)) o.destroyed = true;
            objects.Clear(); coroutines.Clear(); invocations.Clear(); doomed.Clear();
            building = suspended = 0;
            fixedAccumulator = 0f;
            QuitRequested = false;
            Time.Reset();
            Rewired.ReInput.Reset();
            SceneManagement.SceneManager.Reset();
        }

        // ---------- the frame ----------

        public static void RunFrame()
        {
            SceneManagement.SceneManager.SwitchIfPending();
            frame++;
            Time.Advance(FrameTime);
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    FixedStep?.Invoke();
                }
                finally { Time.inFixedStep = false; }
            }
            Broadcast("Update");
            RunInvocations();
            RunCoroutines();
            Broadcast("LateUpdate");
            FrameEnd?.Invoke();
            Broadcast("OnRenderObject");
            Rewired.ReInput.EndFrame();
            // Destroy takes effect here, after OnRenderObject. Unity finishes delayed destruction
            // before rendering, so an object destroyed this frame still gets OnRenderObject here.
            RunDestroys();
            SceneManagement.SceneManager.SwitchIfPending();
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy || IsTemplate(go)) continue;
                foreach (Component c in go.components.ToList())
                    if (c is MonoBehaviour mb && mb.enabledFlag && mb.awoken && !mb.destroyed) list.Add(mb);
            }
            return list;
        }

        /// <summary>Start for each behaviour not started yet, those that a Start creates included, as Unity runs them.</summary>
        static void RunStarts()
        {
            for (bool any = true; any; )
            {
                any = false;
                foreach (MonoBehaviour mb in LiveBehaviours())
                    if (!mb.started && mb.isActiveAndEnabled)
                    {
                        mb.started = any = true;
                        Send(mb, "Start");
                    }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Send(mb, message);
        }

        // ---------- messages ----------

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The most-derived method of that name, public or not.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
                if (found != null) break;
            }
            return methodCache[(type, name)] = found;
        }

        /// <summary>Calls a message by name on a component, as Unity does: any access, an IEnumerator runs as a coroutine.</summary>
        public static void Send(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null || m.GetParameters().Length != args.Length) return;
            try
            {
                object result = m.Invoke(c, args.Length == 0 ? null : args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            Send(c, "Awake");
            if (c is Behaviour b && b.enabledFlag && !b.enableCalled && c.owner.activeInHierarchy && !c.destroyed)
            {
                b.enableCalled = true;
                Send(b, "OnEnable");
            }
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (!go.activeInHierarchy || go.destroyed) return;
                if (!c.awoken) Awaken(c);
                else if (c is Behaviour b && b.enabledFlag && !b.enableCalled)
                {
                    b.enableCalled = true;
                    Send(b, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.owner.activeSelfFlag) Activate(child.owner);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is Behaviour b && b.enableCalled)
                {
                    b.enableCalled = false;
                    Send(b, "OnDisable");
                }
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.owner.activeSelfFlag) Deactivate(child.owner);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfFlag == value) return;
            bool was = go.activeInHierarchy;
            go.activeSelfFlag = value;
            if (!Live(go) || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledFlag == value) return;
            b.enabledFlag = value;
            if (!b.awoken || !b.owner.activeInHierarchy || !Live(b.owner)) return;
            if (value && !b.enableCalled) { b.enableCalled = true; Send(b, "OnEnable"); }
            else if (!value && b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
        }

        internal static void Reparent(Transform t, Transform p)
        {
            if (t.parentTransform == p) return;
            bool was = t.owner.activeInHierarchy && Live(t.owner);
            t.parentTransform?.children.Remove(t);
            t.parentTransform = p;
            p?.children.Add(t);
            bool now = t.owner.activeInHierarchy && Live(t.owner);
            if (!was && now) Activate(t.owner);
            else if (was && !now && !IsTemplate(t.owner)) Deactivate(t.owner);
        }

        // ---------- creation ----------

        internal static void Created(GameObject go) => objects.Add(go);

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                // a RectTransform takes the place of the plain Transform, as in Unity
                Transform old = go.transform;
                if (old.GetType() == type) return old;
                var rt = (Transform)Activator.CreateInstance(type, true);
                rt.owner = go;
                rt.localPositionValue = old.localPositionValue;
                rt.localRotationValue = old.localRotationValue;
                rt.localScaleValue = old.localScaleValue;
                rt.parentTransform = old.parentTransform;
                rt.children.AddRange(old.children);
                foreach (Transform child in rt.children) child.parentTransform = rt;
                if (old.parentTransform is not null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
                go.components[0] = rt;
                go.transform = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            if (Live(go) && go.activeInHierarchy) Awaken(c);
            return c;
        }

        /// <summary>Runs a scene builder: its objects get Awake and OnEnable once the whole scene stands.</summary>
        public static void Build(Action builder)
        {
            int first = objects.Count;
            building++;
            try { builder(); }
            finally { building--; }
            List<GameObject> created = objects.Skip(first).Where(go => !IsTemplate(go)).ToList();
            foreach (GameObject go in created)
                foreach (Component c in go.components) FillSerializedDefaults(c);
            foreach (GameObject go in created)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToList()) Awaken(c);
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.owner : target as GameObject;
            if (go is null) return;
            Transform t = go.transform;
            while (t.parentTransform is not null) t = t.parentTransform;
            t.owner.keepOnLoad = true;
        }

        /// <summary>Destroys what the old scene held, keeping DontDestroyOnLoad objects.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToList())
                if (go.transform.parentTransform is null && !go.keepOnLoad && !go.destroyed) DestroyNow(go);
            doomed.Clear();
        }

        // ---------- cloning ----------

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component oc ? oc.owner : original as GameObject;
            if (source is null) return original;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            suspended++;
            try
            {
                copy = CopyHierarchy(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                copy.transform.localRotationValue = source.transform.localRotationValue;
                copy.transform.localScaleValue = source.transform.localScaleValue;
                if (parent is not null) Reparent(copy.transform, parent);
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
                else if (parent is not null)
                {
                    copy.transform.localPositionValue = source.transform.localPositionValue;
                }
                else copy.transform.localPositionValue = source.transform.position;
            }
            finally { suspended--; }
            foreach (Object o in map.Values) if (o is Component c) FillSerializedDefaults(c);
            if (Live(copy) && copy.activeInHierarchy) Activate(copy);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.activeSelfFlag = source.activeSelfFlag;
            map[source] = copy;
            Transform st = source.transform;
            if (st.GetType() != typeof(Transform)) AddComponent(copy, st.GetType());
            CopyFields(st, copy.transform, map);
            map[st] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = AddComponent(copy, c.GetType());
                map[c] = cc;
                if (c is Behaviour b) ((Behaviour)cc).enabledFlag = b.enabledFlag;
            }
            foreach (Transform child in st.children)
            {
                if (child.owner.destroyed) continue;
                GameObject cc = CopyHierarchy(child.owner, map);
                cc.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cc.transform);
                cc.transform.localPositionValue = child.localPositionValue;
                cc.transform.localRotationValue = child.localRotationValue;
                cc.transform.localScaleValue = child.localScaleValue;
            }
            return copy;
        }

        static readonly Assembly engine = typeof(PlayerLoop).Assembly;

        static bool IsEngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, const, readonly or [NonSerialized].
        /// The engine's own components keep all their state.</summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
        }

        /// <summary>
        /// Delegate fields count as serializable here, so a clone shares the source's delegate.
        /// Unity does not serialize delegate fields and does not copy them on Instantiate.
        /// </summary>
        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
            || (t.IsValueType && (t.Assembly == engine || (t.Attributes & TypeAttributes.Serializable) != 0))
            || (t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
            || (t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsGenericType && !(t.Namespace ?? "").StartsWith("System"));

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                if (Serializable(f.FieldType) || from.GetType().Assembly == engine)
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return value;
                case Delegate _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || !Serializable(t)) return value;
            object clone = t.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType || t.Assembly != engine) CopyFields(value, clone, map);
            return clone;
        }

        /// <summary>What the editor does for a serialized object: arrays, lists, strings and [Serializable] classes
        /// are never null.</summary>
        static void FillSerializedDefaults(object target)
        {
            if (target.GetType().Assembly == engine) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null || !Serializable(t) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) continue;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsClass && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(t);
                    f.SetValue(target, value);
                    if (!(value is IList) && t.Assembly != engine) FillSerializedDefaults(value);
                }
            }
        }

        // ---------- destruction ----------

        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            doomed.Add((obj, Time.time + t));
        }

        static void RunDestroys()
        {
            foreach (var d in doomed.ToList())
                if (d.at <= Time.time)
                {
                    doomed.Remove(d);
                    if (d.obj) DestroyNow(d.obj);
                }
        }

        static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && Live(go)) Deactivate(go);
                DestroyTree(go);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
                if (c is MonoBehaviour mb) Forget(mb);
                if (c.awoken) Send(c, "OnDestroy");
                c.owner.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList()) DestroyTree(child.owner);
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb) Forget(mb);
                if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Forget(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            invocations.RemoveAll(i => i.target == (object)mb);
        }

        // ---------- coroutines and Invoke ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner).ToList()) StopCoroutine(co);
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
                if (!co.done && co.lastFrame != frame && Ready(co)) Step(co);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waiting)
            {
                case WaitForSeconds w: return Time.time >= co.resumeAt;
                case WaitForSecondsRealtime w: return Time.unscaledTime >= co.resumeAt;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                // Any other yielded value resumes in the next frame's coroutine pass after Update,
                // and that includes WaitForEndOfFrame and WaitForFixedUpdate. Unity resumes those
                // two at the end of the frame and after the fixed step.
                default: return true;
            }
        }

        static void Step(Coroutine co)
        {
            co.lastFrame = frame;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { StopCoroutine(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waiting = y;
                if (y is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
                else if (y is WaitForSecondsRealtime wr) co.resumeAt = Time.unscaledTime + wr.seconds;
                return;
            }
        }

        internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { target = target, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invocations.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }

        static void RunInvocations()
        {
            foreach (Invocation i in invocations.OrderBy(i => i.at).ToList())
            {
                if (i.at > Time.time || !invocations.Contains(i)) continue;
                if (i.repeat > 0f) i.at += i.repeat;
                else invocations.Remove(i);
                if (i.target) Send(i.target, i.method);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waiting;
        internal float resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Here this is a plain class that Ready checks against Time.unscaledTime. In Unity it is a
    /// CustomYieldInstruction, and so an IEnumerator with keepWaiting.
    /// </summary>
    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }
}
