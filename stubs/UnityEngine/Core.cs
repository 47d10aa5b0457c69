// Stand-in for the engine's object model and frame loop: objects with the engine's "fake null",
// GameObject, Component, Behaviour, Transform, MonoBehaviour messages and coroutines, Instantiate
// and Destroy, and EngineHost, the loop that the example drives in the engine's place (scene
// builders, frames, the pointer). Plain code written from the game's calls; no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;
        internal bool markedForDestroy;

        public string name
        {
            get { return this is Component c && c.go != null ? c.go.name : objectName; }
            set
            {
                if (this is Component c && c.go != null) c.go.name = value;
                else objectName = value;
            }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Engine.Clone(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Engine.Clone(original, parent, position, rotation);
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Engine.MarkForDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // A child's root object is made persistent here, whereas Unity warns that
            // DontDestroyOnLoad only works for root GameObjects or components on root GameObjects,
            // and keeps nothing.
            if (go) go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Engine.FindAll(typeof(T))) return (T)o;
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.FindAll(type).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool persistent;
        internal readonly Transform transformComponent;

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when a tag that is not defined
        /// in the project is assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transformComponent = new Transform();
            transformComponent.go = this;
            components.Add(transformComponent);
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformComponent; t != null; t = t.parentTransform)
                {
                    if (!t.go.activeFlag) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            if (value) Engine.Activated(this);
            else Engine.Deactivated(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed) return t;
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            // The object's own component is returned even when the object is inactive, unlike
            // Unity's default search, which returns a component only from an active GameObject.
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transformComponent.children)
            {
                if (!child.go.activeFlag) continue;
                T found = child.go.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            // No parent is skipped for being inactive here, whereas Unity's default
            // GetComponentInParent returns a component only from an active GameObject.
            for (Transform t = transformComponent; t != null; t = t.parentTransform)
            {
                T found = t.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.AddComponent(this, typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, unlike Unity, which throws for
            // an undefined tag.
            return Engine.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        /// <summary>Calls the named one-argument message on every script of this object, enabled or not.</summary>
        internal void SendScriptMessage(string method, object arg)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed) Engine.Call(mb, method, arg);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal int serial;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transformComponent; }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return go.GetComponentInParent<T>();
        }

        /// <summary>Called once when the component is attached, after a clone's fields are copied.</summary>
        internal virtual void OnAttached()
        {
        }

        /// <summary>Called on a clone after its fields are copied, to give it its own copies of shared state.</summary>
        internal virtual void OnCloned()
        {
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so setting it sends no OnEnable or OnDisable, which Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;

        public bool isActiveAndEnabled
        {
            get { return enabled && go != null && go.activeInHierarchy && !destroyed; }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
        }

        static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            Engine.Activated(go);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetAsFirstSibling()
        {
            // A root object keeps its place here, while Unity moves a root to the top of the
            // scene's root order.
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Engine.FindMethod(GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }
    }

    /// <summary>
    /// The engine's part, which the example (or a test) drives: scene builders by index, frames of
    /// 1/60 s, and the pointer. Not part of the engine's own surface.
    /// </summary>
    public static class EngineHost
    {
        public static int ActiveScene
        {
            get { return Engine.activeScene; }
        }

        public static void RegisterScene(int index, Action builder)
        {
            Engine.builders[index] = builder;
        }

        /// <summary>Loads a scene at once, as the engine does for the first scene.</summary>
        public static void LoadScene(int index)
        {
            Engine.pendingScene = index;
            Engine.EndOfFrame();
        }

        /// <summary>Runs one frame; a press handled by the UI (a button's click) runs as its Updates begin.</summary>
        public static void Frame(Action uiEvent = null)
        {
            Engine.Frame(uiEvent);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60f);
            for (int i = 0; i < frames; i++) Engine.Frame(null);
        }

        /// <summary>Begins a press at a screen position, selecting the given object (or none).</summary>
        public static void PointerDown(Vector3 screenPosition, GameObject selected)
        {
            EventSystem.current.SetSelectedGameObject(selected);
            Input.Press(screenPosition);
        }

        public static void PointerUp()
        {
            Input.Release();
        }

        /// <summary>Destroys every object, persistent ones too, and starts time and input afresh.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Engine.LiveObjects().ToList()) Engine.DestroyNow(go);
            Engine.Prune();
            Engine.coroutines.Clear();
            Engine.pendingScene = -1;
            Engine.activeScene = -1;
            Engine.fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    internal static class Engine
    {
        internal static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly List<GameObject> builtObjects = new List<GameObject>();
        static bool building;
        static int serials;
        internal static int pendingScene = -1;
        internal static int activeScene = -1;
        internal static float fixedAccumulator;
        internal static int frameCount;

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (building) builtObjects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            // Objects already passed to Destroy drop out at once here, whereas in Unity they are
            // still found by tag until they are actually destroyed at the end of the frame.
            return objects.Where(g => !g.destroyed && !g.markedForDestroy);
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in objects)
            {
                // Objects marked for destruction are skipped at once, while Unity's
                // FindObjectOfType and FindObjectsOfType still return them until the end of the
                // frame.
                if (go.destroyed || go.markedForDestroy || !go.activeInHierarchy) continue;
                if (type == typeof(GameObject) || type == typeof(Object))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !c.destroyed && !c.markedForDestroy) yield return c;
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            Attach(go, c);
            c.OnAttached();
            if (c is MonoBehaviour mb && !building && go.activeInHierarchy) Awake(mb);
            return c;
        }

        static void Attach(GameObject go, Component c)
        {
            c.go = go;
            c.serial = ++serials;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake", null);
        }

        internal static void Activated(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            AwakeTree(go);
        }

        static void AwakeTree(GameObject go)
        {
            if (!go.activeFlag || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Awake(mb);
            }
            foreach (Transform child in go.transformComponent.children.ToArray()) AwakeTree(child.go);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (Coroutine co in coroutines)
            {
                if (!co.owner.gameObject.activeInHierarchy) co.done = true;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a message by name; an exception is reported and the frame goes on.</summary>
        internal static void Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo method = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
            if (method == null) return;
            try
            {
                method.Invoke(mb, arg == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null) throw new ArgumentException("Only GameObjects and components can be instantiated here.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> created = new List<GameObject>();
            GameObject root = CloneTree(source, map, created);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            Transform rt = root.transformComponent;
            if (parent != null)
            {
                rt.parentTransform = parent;
                parent.children.Add(rt);
            }
            else if (!position.HasValue)
            {
                rt.localPosition = source.transform.position;
                rt.localRotation = source.transform.rotation;
            }
            if (position.HasValue) rt.position = position.Value;
            if (rotation.HasValue) rt.rotation = rotation.Value;
            foreach (GameObject go in created)
            {
                foreach (Component c in go.components)
                {
                    if (c is Transform) continue;
                    c.OnCloned();
                    c.OnAttached();
                }
            }
            if (!building && root.activeInHierarchy) AwakeTree(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<GameObject> created)
        {
            GameObject copy = new GameObject(source.name);
            created.Add(copy);
            copy.tag = source.tag;
            copy.activeFlag = source.activeFlag;
            map[source] = copy;
            Transform st = source.transformComponent, ct = copy.transformComponent;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            map[st] = ct;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                Attach(copy, cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transformComponent.children)
            {
                GameObject childCopy = CloneTree(child.go, map, created);
                childCopy.transformComponent.parentTransform = ct;
                ct.children.Add(childCopy.transformComponent);
            }
            return copy;
        }

        /// <summary>
        /// Scripts keep their public fields; the stand-in's own components keep all their fields.
        /// References into the cloned hierarchy point to the clone's counterparts; lists and arrays
        /// are copied.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Assembly engine = typeof(Component).Assembly;
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool scriptType = t.Assembly != engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    // Only public fields of scripts are copied, so a private field marked with
                    // SerializeField keeps its default in the clone, unlike Unity, which copies
                    // it.
                    if (scriptType && !f.IsPublic) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, such as an instance of a Serializable class, is shared between
            // original and clone here, whereas Unity gives the clone its own deep copy of
            // serialized class fields.
            return value;
        }

        internal static void MarkForDestroy(Object obj)
        {
            if (obj.markedForDestroy) return;
            obj.markedForDestroy = true;
            destroyQueue.Add(obj);
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transformComponent.children) MarkForDestroy(child.go);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                Transform t = go.transformComponent;
                if (t.parentTransform != null && !t.parentTransform.destroyed) t.parentTransform.children.Remove(t);
                foreach (Transform child in t.children.ToArray()) DestroyNow(child.go);
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.go.components.Remove(c);
            }
        }

        internal static void Prune()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        internal static void Frame(Action uiEvent = null)
        {
            frameCount++;
            Time.BeginFrame();
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                foreach (MonoBehaviour mb in Running()) Call(mb, "FixedUpdate", null);
                Physics2D.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            uiEvent?.Invoke();
            // Update is the only per-frame message besides FixedUpdate; LateUpdate, OnEnable,
            // OnDisable and OnDestroy are never sent by this engine loop, though Unity sends all
            // of them.
            foreach (MonoBehaviour mb in Running()) Call(mb, "Update", null);
            Animation.AdvanceAll(Time.deltaTime);
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || co.owner.markedForDestroy || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (frameCount >= co.resumeFrame && Time.time >= co.resumeTime - 1e-6f) Advance(co);
            }
            EndOfFrame();
        }

        static List<MonoBehaviour> Running()
        {
            return behaviours.Where(b => b.started && b.isActiveAndEnabled && !b.markedForDestroy).ToList();
        }

        static void RunStarts()
        {
            while (true)
            {
                List<MonoBehaviour> pending = behaviours.Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList();
                if (pending.Count == 0) return;
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.started || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            }
        }

        internal static void Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
                return;
            }
            co.resumeFrame = frameCount + 1;
            // Any yielded value other than WaitForSeconds resumes on the next frame, including a
            // yielded Coroutine, whereas Unity resumes the caller only when that nested coroutine
            // has finished.
            co.resumeTime = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        internal static void EndOfFrame()
        {
            while (true)
            {
                foreach (Object obj in destroyQueue.ToList()) DestroyNow(obj);
                destroyQueue.Clear();
                if (pendingScene < 0) break;
                int index = pendingScene;
                pendingScene = -1;
                foreach (GameObject go in objects.ToList())
                {
                    if (!go.destroyed && go.transformComponent.parentTransform == null && !go.persistent) DestroyNow(go);
                }
                Prune();
                activeScene = index;
                building = true;
                try
                {
                    builders[index]();
                }
                finally
                {
                    building = false;
                }
                List<GameObject> built = builtObjects.ToList();
                builtObjects.Clear();
                foreach (GameObject go in built)
                {
                    if (go.destroyed || !go.activeInHierarchy) continue;
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour mb) Awake(mb);
                    }
                }
            }
            Prune();
        }
    }
}
