// Stand-in for the game engine's object model: UnityEngine.Object, GameObject, Component, Behaviour and
// MonoBehaviour. Objects, components, activation and the life-cycle messages (found by method name, as
// the engine does) behave for real; rendering and the editor are not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        internal bool destroyed;
        readonly int instanceId = nextId++;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // As in the engine, a component made with new (on no object) compares equal to null.
        static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed && !(o is Component c && ReferenceEquals(c.gameObject, null));
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = IsAlive(a), aliveB = IsAlive(b);
            if (!aliveA || !aliveB) return aliveA == aliveB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            return (other == null || o != null) && this == o;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            // Uses the short type name, giving "Player (GameObject)", while Unity prints the full
            // name with its namespace, as in "Player (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys at the end of the current frame (at once outside a frame), or after t seconds.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // A child object takes its whole root hierarchy along here, while Unity only applies
            // DontDestroyOnLoad to root objects (or components on them) and logs a warning for any
            // other object.
            go.transform.root.gameObject.MoveToScene(EngineLoop.DontDestroyScene);
        }

        protected virtual Object CloneObject()
        {
            // A plain object (not a GameObject or component) is only a shallow copy that keeps the
            // original name, while Unity copies its serialized data and names it with "(Clone)"
            // appended.
            return (Object)MemberwiseClone();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject go = CloneGameObject(original, parent, worldPositionStays);
            return go == null ? (T)original.CloneObject() : (T)Pick(go, original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = Instantiate(original, parent, false);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        /// <summary>
        /// There is no null check: a null original ends in a NullReferenceException from
        /// CloneObject, while Unity throws an ArgumentException saying that the object to
        /// instantiate is null.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject go = CloneGameObject(original, null, true);
            return go == null ? original.CloneObject() : Pick(go, original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, position, rotation, null);
        }

        static Object Pick(GameObject clone, Object original)
        {
            if (original is GameObject) return clone;
            Component c = (Component)original;
            int index = c.gameObject.components.IndexOf(c);
            return clone.components[index];
        }

        static GameObject CloneGameObject(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return null;
            var map = new Dictionary<Object, Object>();
            GameObject clone = source.CloneHierarchy(map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                Component c = pair.Value as Component;
                if (c != null) RemapFields(c, map);
            }
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            clone.MoveToScene(parent != null ? parent.gameObject.scene : EngineLoop.ActiveScene);
            clone.Activate();
            return clone;
        }

        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    Object o = v as Object;
                    Object mapped;
                    if (o != null && map.TryGetValue(o, out mapped))
                    {
                        f.SetValue(c, mapped);
                    }
                    else if (v is UnityEventBase)
                    {
                        // Each instance has its own event: listeners added in code stay with the original.
                        f.SetValue(c, Activator.CreateInstance(v.GetType()));
                    }
                    else if (v is Array && typeof(Object).IsAssignableFrom(v.GetType().GetElementType()))
                    {
                        Array a = (Array)((Array)v).Clone();
                        for (int i = 0; i < a.Length; i++)
                        {
                            Object e = a.GetValue(i) as Object;
                            if (e != null && map.TryGetValue(e, out mapped)) a.SetValue(mapped, i);
                        }
                        f.SetValue(c, a);
                    }
                }
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        /// <summary>Objects of the type on active game objects in the loaded scenes.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c)) found.Add(c);
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Scene scene;
        internal bool isAsset;
        bool activeSelfFlag = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            scene = EngineLoop.ActiveScene;
            EngineLoop.Register(this);
            foreach (Type t in componentTypes) AddComponent(t);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset) return false;
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfFlag) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed || value == activeSelfFlag) return;
            var before = Hierarchy().Select(g => g.activeInHierarchy).ToList();
            activeSelfFlag = value;
            var all = Hierarchy().ToList();
            for (int i = 0; i < all.Count; i++)
            {
                if (before[i] == all[i].activeInHierarchy) continue;
                if (value) all[i].ActivateSelf();
                else all[i].DeactivateSelf();
            }
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
            {
                foreach (GameObject g in child.gameObject.Hierarchy()) yield return g;
            }
        }

        internal void Activate()
        {
            foreach (GameObject g in Hierarchy().ToList())
            {
                if (g.activeInHierarchy) g.ActivateSelf();
            }
        }

        internal void Deactivate()
        {
            foreach (GameObject g in Hierarchy().ToList()) g.DeactivateSelf();
        }

        void ActivateSelf()
        {
            foreach (Component c in components.ToList())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.OnActivated();
            }
        }

        void DeactivateSelf()
        {
            foreach (Component c in components.ToList())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.OnDeactivated();
            }
        }

        internal void MoveToScene(Scene target)
        {
            foreach (GameObject g in Hierarchy()) g.scene = target;
        }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(name, new Type[0]);
            EngineLoop.Unregister(clone);
            clone.activeSelfFlag = activeSelfFlag;
            clone.tag = tag;
            clone.layer = layer;
            map[this] = clone;
            if (transform.GetType() != typeof(Transform)) clone.components[0] = transform.CloneComponent(clone);
            Transform ct = clone.transform;
            ct.localPosition = transform.localPosition;
            ct.localRotation = transform.localRotation;
            ct.localScale = transform.localScale;
            map[transform] = ct;
            for (int i = 1; i < components.Count; i++)
            {
                Component c = components[i].CloneComponent(clone);
                clone.components.Add(c);
                map[components[i]] = c;
            }
            foreach (Transform child in transform.children)
            {
                GameObject cc = child.gameObject.CloneHierarchy(map);
                cc.transform.parentTransform = ct;
                ct.children.Add(cc.transform);
            }
            EngineLoop.Register(clone);
            return clone;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToList())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.OnDestroying();
            }
            foreach (Component c in components) c.destroyed = true;
            if (transform.parent != null) transform.parent.children.Remove(transform);
            base.DestroyNow();
            EngineLoop.Unregister(this);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null) AddComponent(t);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type) && type.IsInstanceOfType(transform)) return transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is Transform)
            {
                // a RectTransform takes the place of the plain Transform, as in the engine
                transform.HandOver((Transform)c);
                return c;
            }
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                EngineLoop.Track(mb);
                if (activeInHierarchy) mb.OnActivated();
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type)
        {
            return Hierarchy().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents(type)).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // Every parent is searched, active or not, while Unity's GetComponentInParent without
            // includeInactive skips inactive game objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == path[i];
                }
                if (match && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        internal virtual Component CloneComponent(GameObject newOwner)
        {
            // MemberwiseClone copies every field, so a list or other reference-type field is
            // shared by the original and the clone. Unity builds the clone from serialized data,
            // which gives it its own copies of serialized lists.
            Component c = (Component)CloneObject();
            c.owner = newOwner;
            c.destroyed = false;
            c.OnCloned();
            return c;
        }

        internal virtual void OnCloned()
        {
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            MonoBehaviour mb = this as MonoBehaviour;
            if (mb != null) mb.OnDestroying();
            owner.components.Remove(this);
            base.DestroyNow();
        }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && gameObject.activeInHierarchy)
                {
                    if (value) mb.OnActivated();
                    else mb.OnDeactivated();
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledFlag && !destroyed && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal override void OnCloned()
        {
            awoken = started = onEnabled = false;
            EngineLoop.Track(this);
        }

        internal void OnActivated()
        {
            if (!awoken)
            {
                awoken = true;
                EngineLoop.Send(this, "Awake");
                if (destroyed) return;
            }
            if (enabled && !onEnabled && gameObject.activeInHierarchy)
            {
                onEnabled = true;
                EngineLoop.Send(this, "OnEnable");
            }
        }

        internal void OnDeactivated()
        {
            if (!gameObject.activeInHierarchy)
            {
                // coroutines stop with their game object, not with the component
                StopAllCoroutines();
            }
            if (onEnabled)
            {
                onEnabled = false;
                EngineLoop.Send(this, "OnDisable");
            }
        }

        internal void OnDestroying()
        {
            if (onEnabled)
            {
                onEnabled = false;
                EngineLoop.Send(this, "OnDisable");
            }
            StopAllCoroutines();
            CancelInvoke();
            if (awoken) EngineLoop.Send(this, "OnDestroy");
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineLoop.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.CancelInvokes(this, methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException("routine");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, null);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = EngineLoop.Call(this, methodName, value == null ? new object[0] : new[] { value });
            IEnumerator e = r as IEnumerator;
            if (e == null) return null;
            Coroutine c = StartCoroutine(e);
            if (c != null) c.methodName = methodName;
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.routine == routine) c.Stop();
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.methodName == methodName) c.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList()) c.Stop();
        }
    }
}
