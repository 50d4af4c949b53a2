// Stand-in for Unity's object model: Object (Instantiate, Destroy, null after destroy), GameObject,
// Component and Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        string mName;
        internal bool mDestroyed;

        public virtual string name { get => mName; set => mName = value; }
        public HideFlags hideFlags { get; set; }

        public static implicit operator bool(Object o) => !(o is null) && !o.mDestroyed;

        // Like Unity: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null)
            {
                return !b;
            }
            if (b is null)
            {
                return !a;
            }
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => (o == null || o is Object) && this == (o as Object);
        public override int GetHashCode() => base.GetHashCode();

        // A copy of a GameObject's tree (see Host.Clone).
        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be copied here: a component passed in fails this cast with
            // InvalidCastException, whereas Unity copies the component's whole object and returns
            // the matching component of the copy.
            return Host.Clone((GameObject)original);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        // Destroyed at the end of the frame, or t seconds (scaled time) from now.
        public static void Destroy(Object obj, float t = 0)
        {
            if (!(obj is null))
            {
                Host.sDestroyQueue.Add((obj, Host.sTime + t));
            }
        }

        // Keeps a root object (and its children) through scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target is Component c ? c.gameObject : target as GameObject;
            if (g != null)
            {
                // Any object is flagged here, whether child or root; Unity keeps only root objects
                // this way and warns for the others.
                g.mDontDestroy = true;
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mAsset;        // set on the root of a prefab asset
        internal bool mDontDestroy;

        public Transform transform { get; internal set; }
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            mComponents.Add(transform);
            Host.sObjects.Add(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public bool activeSelf => mActiveSelf;
        public bool activeInHierarchy => mActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => transform.root.gameObject.mAsset;

        public void SetActive(bool value)
        {
            if (mActiveSelf != value)
            {
                mActiveSelf = value;
                Host.Refresh(this);
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Host.AllObjects)
            {
                // Matches the whole name exactly; unlike Unity, a path such as "Parent/Child" is
                // not walked, so it finds nothing unless some object has that literal name.
                if (g.name == name && g.activeInHierarchy)
                {
                    return g;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // A RectTransform takes the place of the Transform; [RequireComponent] types are added first.
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                return transform is RectTransform ? transform : RectTransform.Replace(transform);
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.mType) == null)
                {
                    AddComponent(r.mType);
                }
            }
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            mComponents.Add(c);
            if (c is MonoBehaviour m)
            {
                Host.sBehaviours.Add(m);
                m.Sync();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => mComponents.Find(type.IsInstanceOfType);

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in mComponents)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy)
            {
                return;
            }
            list.AddRange(g.GetComponents<T>());
            foreach (Transform child in g.transform.mChildren)
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        public void SendMessage(string methodName, object value = null) =>
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        // Calls the method on every MonoBehaviour of this object (private ones too); not on inactive objects.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy || IsAsset)
            {
                return;
            }
            bool received = false;
            foreach (Component c in mComponents.ToArray())
            {
                if (c is MonoBehaviour m && !m.mDestroyed)
                {
                    received |= Host.Call(m, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        // A MonoBehaviour gets OnEnable/OnDisable when this changes while its object is active.
        public bool enabled
        {
            get => mEnabled;
            set
            {
                mEnabled = value;
                (this as MonoBehaviour)?.Sync();
            }
        }
    }
}
