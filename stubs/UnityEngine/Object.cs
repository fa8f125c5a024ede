// Stands in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and
// Transform, with Unity's destroyed-equals-null rule and cloning Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        string nameValue = string.Empty;
        internal bool destroyed;

        public virtual string name { get { return nameValue; } set { nameValue = value; } }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        static bool IsNull(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // Non-GameObject assets (meshes, materials, textures) are copied field by field.
        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

        public static Object Instantiate(Object original) { return Instantiate(original, null); }
        /// <summary>
        /// The rotation argument is ignored here, so the clone keeps the original's rotation; Unity
        /// gives the clone this rotation.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, (Vector3?)position); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null); }

        static Object Instantiate(Object original, Vector3? position)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) return original.CloneAsset();
            GameObject clone = GameObject.Clone(go, position);
            if (original is Component c) return clone.GetComponent(c.GetType());
            return clone;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Given a child, this stub marks its whole root hierarchy as kept; Unity only accepts
            // root objects or their components and warns otherwise.
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            if (type == typeof(GameObject)) return Engine.ActiveObjects().ToArray();
            return Engine.ActiveObjects().SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)).ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal bool persistent;
        internal bool awakened;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            AttachTransform(typeof(RectTransform).IsAssignableFrom(types.FirstOrDefault() ?? typeof(object)) ? new RectTransform() : new Transform());
            Engine.Register(this);
            foreach (Type t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        GameObject(bool clone) { }

        void AttachTransform(Transform t)
        {
            t.gameObject = this;
            components.Insert(0, t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentValue)
                    if (!t.gameObject.activeSelfValue) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (wasActive != activeInHierarchy) Engine.ActiveChanged(this, !wasActive);
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform))
            {
                Transform old = transform;
                RectTransform rt = new RectTransform();
                rt.CopyFrom(old);
                components[0] = rt;
                rt.gameObject = this;
                return rt;
            }
            // RequireComponent attributes on the type are not read here, so the components it
            // names are not added along with it, as Unity adds them.
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentValue)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            foreach (GameObject g in Descendants(true))
                if (includeInactive || g.activeInHierarchy) list.AddRange(g.GetComponents<T>());
            return list.ToArray();
        }

        internal IEnumerable<GameObject> Descendants(bool self)
        {
            if (self) yield return this;
            foreach (Transform c in transform.children.ToArray())
                foreach (GameObject g in c.gameObject.Descendants(true)) yield return g;
        }

        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed)
                    received |= Engine.Call(mb, methodName, value == null ? null : new[] { value });
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // Only the last path segment is matched, against any active object; Unity follows the
            // path from a root, so a name found elsewhere in the scene can match here but not in
            // Unity.
            if (name.Contains("/")) name = name.Substring(name.LastIndexOf('/') + 1);
            return Engine.ActiveObjects().FirstOrDefault(g => g.name == name);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.ActiveObjects().Where(g => g.tag == tag).ToArray(); }

        // Copies the hierarchy and every component, then points references into the original
        // hierarchy at their copies, as Unity's Instantiate does.
        internal static GameObject Clone(GameObject original, Vector3? position)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(original, null, map);
            foreach (Object copy in map.Values)
                if (copy is Component c) Remap(c, map);
            root.name = original.name + "(Clone)";
            if (position.HasValue) root.transform.position = position.Value;
            else root.transform.parentValue = null;
            root.isAsset = false;
            foreach (GameObject g in root.Descendants(true)) { g.isAsset = false; Engine.Register(g); }
            Engine.Awaken(root);
            return root;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(true) { name = source.name, tag = source.tag, layer = source.layer, activeSelfValue = source.activeSelfValue };
            map[source] = copy;
            foreach (Component c in source.components)
            {
                // Every field is copied by MemberwiseClone, including fields Unity does not
                // serialize; Unity's Instantiate copies only serialized fields and leaves the rest
                // at their initial values.
                Component cc = c.CloneComponent();
                cc.gameObject = copy;
                cc.awakened = cc.started = false;
                copy.components.Add(cc);
                map[c] = cc;
            }
            Transform t = copy.transform;
            t.children = new List<Transform>();
            t.parentValue = parent;
            if (parent != null) parent.children.Add(t);
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, t, map);
            return copy;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type type = c.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "gameObject" || f.Name == "parentValue" || f.Name == "children") continue;
                    object value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (value is Events.UnityEvent ev) f.SetValue(c, ev.Remapped(t => map.TryGetValue(t, out Object m) ? m : t));
                    else if (value is Array a && !(a is byte[]))
                    {
                        Array copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) copy.SetValue(me, i);
                        f.SetValue(c, copy);
                    }
                    else if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object me) ? me : e);
                        f.SetValue(c, copy);
                    }
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awakened, started;

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        internal virtual Component CloneComponent() { return (Component)MemberwiseClone(); }

        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (awakened && gameObject.activeInHierarchy) Engine.EnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled { get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal int resumeFrame;
        internal Func<bool> ready;
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Engine.Invocation> invokes = new List<Engine.Invocation>();

        internal override Component CloneComponent()
        {
            MonoBehaviour copy = (MonoBehaviour)base.CloneComponent();
            copy.invokes = new List<Engine.Invocation>();
            return copy;
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invokes.Add(new Engine.Invocation { method = methodName, due = Time.time + time, repeat = repeatRate });
            Engine.Invoking(this);
        }
        public void CancelInvoke() { invokes.Clear(); }
        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
        }

    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal override Component CloneComponent()
        {
            Transform copy = (Transform)base.CloneComponent();
            copy.children = new List<Transform>();
            return copy;
        }

        internal void CopyFrom(Transform other)
        {
            parentValue = other.parentValue;
            children = other.children;
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(other)] = this;
            foreach (Transform c in children) c.parentValue = this;
        }

        public Transform parent { get { return parentValue; } set { SetParent(value); } }
        public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = newParent;
            if (newParent != null) newParent.children.Add(this);
            // Only the world position is kept here; Unity's SetParent with worldPositionStays also
            // keeps the world rotation and scale.
            if (worldPositionStays) position = world;
            if (newParent != null && newParent.gameObject.isAsset)
                foreach (GameObject g in gameObject.Descendants(true)) g.isAsset = true;
            if (wasActive != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !wasActive);
        }
        public void SetAsLastSibling()
        {
            if (parentValue == null) { Engine.MoveToEnd(gameObject); return; }
            parentValue.children.Remove(this);
            parentValue.children.Add(this);
        }
        public int GetSiblingIndex() { return parentValue == null ? Engine.RootIndex(gameObject) : parentValue.children.IndexOf(this); }

        /// <summary>
        /// Only direct children are matched, by exact name; Unity's Transform.Find also accepts a
        /// slash-separated path down to deeper descendants.
        /// </summary>
        public Transform Find(string n) { return children.FirstOrDefault(c => c.gameObject.name == n); }
        public Transform FindChild(string n) { return Find(n); }
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentValue) if (t == p) return true;
            return false;
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            // The value is stored as the local rotation, so the parent's rotation is ignored;
            // Unity treats it as a world rotation. The two agree only for roots or for parents
            // whose world rotation is identity.
            set { localRotation = value; }
        }
        public Vector3 lossyScale { get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentValue != null) p = parentValue.InverseTransformPoint(p);
            Vector3 d = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(d.x / localScale.x, d.y / localScale.y, d.z / localScale.z);
        }
    }
}
