// Stand-in for the part of Unity that isn't script API: the player loop, scenes, prefabs, message dispatch
// and the input device. The host (example, tests) drives it through this class; not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Simulates the engine's player loop for a host. The host registers scenes and prefabs, sets
    /// the input device, then calls LoadScene and Step or Run. Each Step is one frame: it handles
    /// due destroys, input edges, mouse clicks, physics, Start, Update, coroutines, Invoke calls,
    /// OnRenderObject, then due destroys again. A scene requested during a frame loads once that
    /// frame ends. Objects, components, coroutines, timers and the destroy queue sit in shared
    /// static lists that Reset empties. Message methods are found by name through reflection and
    /// cached per type, and sHold keeps Awake/OnEnable back while a scene is built or a copy is
    /// made.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> sObjects = new List<GameObject>();         // creation order
        internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>(); // creation order
        internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, double due)> sInvokes =
            new List<(MonoBehaviour owner, string method, double due)>();
        internal static readonly List<(Object obj, double due)> sDestroyQueue = new List<(Object obj, double due)>();
        internal static readonly Dictionary<string, Object> sResources = new Dictionary<string, Object>();
        static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), (MethodInfo method, int args)> sMethods =
            new Dictionary<(Type, string), (MethodInfo method, int args)>();
        const double Eps = 1e-6;   // slack for sums of 1/60 s steps

        internal static double sTime;      // scaled seconds
        internal static int sFrame;
        internal static int sHold;         // > 0 while a scene builds or a copy is made: no Awake/OnEnable yet
        internal static Scene sActiveScene;
        static bool sInFrame;
        static string sPendingScene;
        static GameObject sMouseTarget;

        // Input device
        public static Vector3 mousePosition;
        public static float micLevel;
        internal static readonly bool[] sMouse = new bool[3];
        internal static readonly HashSet<string> sButtons = new HashSet<string>();

        public static void SetMouseButton(int button, bool down) { sMouse[button] = down; }

        public static void SetButton(string name, bool down)
        {
            if (down)
            {
                sButtons.Add(name);
            }
            else
            {
                sButtons.Remove(name);
            }
        }

        public static void RegisterScene(string name, Action build) { sScenes[name] = build; }

        // An asset: gets no messages, survives scene loads; Resources.Load(resourcePath) returns it.
        public static GameObject CreatePrefab(string resourcePath, string name)
        {
            GameObject g = new GameObject(name) { mAsset = true };
            sResources[resourcePath] = g;
            return g;
        }

        public static IEnumerable<GameObject> AllObjects => sObjects.Where(g => !g.mDestroyed && !g.IsAsset).ToList();

        internal static void RequestScene(string name)
        {
            if (sInFrame)
            {
                sPendingScene = name;
            }
            else
            {
                LoadScene(name);
            }
        }

        // Destroys the live roots not kept by DontDestroyOnLoad, builds the scene, wakes it, raises the events.
        public static void LoadScene(string name)
        {
            if (!sScenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject g in sObjects.ToArray())
            {
                if (g.transform.parent == null && !g.mAsset && !g.mDontDestroy)
                {
                    DestroyNow(g);
                }
            }
            Scene old = sActiveScene;
            sActiveScene = new Scene(name);
            sHold++;
            try
            {
                build();
            }
            finally
            {
                sHold--;
            }
            foreach (MonoBehaviour m in sBehaviours.ToArray())
            {
                m.Sync();
            }
            SceneManager.Raise(sActiveScene, old);
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0; --i)
            {
                Step();
            }
        }

        public static void Step()
        {
            sInFrame = true;
            try
            {
                DestroyDue();   // what was destroyed between frames
                sFrame++;
                // Every frame lasts exactly timeScale/60 seconds here, unlike Unity, where
                // deltaTime follows the real time the frame took.
                Time.sDeltaTime = Time.timeScale / 60f;
                sTime += Time.sDeltaTime;
                Input.BeginFrame();
                MouseMessages();
                Physics.Step(Time.deltaTime);
                StartNew();
                foreach (MonoBehaviour m in sBehaviours.ToArray())
                {
                    if (m.mOnEnabled && m.mStarted && !m.mDestroyed)
                    {
                        Call(m, "Update", null);
                    }
                }
                RunCoroutines();
                RunInvokes();
                foreach (MonoBehaviour m in sBehaviours.ToArray())
                {
                    if (m.mOnEnabled && !m.mDestroyed)
                    {
                        Call(m, "OnRenderObject", null);
                    }
                }
                DestroyDue();
            }
            finally
            {
                sInFrame = false;
            }
            if (sPendingScene != null)
            {
                string name = sPendingScene;
                sPendingScene = null;
                LoadScene(name);
            }
        }

        // Destroys every object (prefabs too) and forgets scenes, resources, input, timers and time.
        public static void Reset()
        {
            foreach (GameObject g in sObjects.ToArray())
            {
                if (g.transform.parent == null)
                {
                    DestroyNow(g);
                }
            }
            sObjects.Clear();
            sBehaviours.Clear();
            sCoroutines.Clear();
            sInvokes.Clear();
            sDestroyQueue.Clear();
            sResources.Clear();
            sScenes.Clear();
            Array.Clear(sMouse);
            sButtons.Clear();
            Input.Clear();
            mousePosition = Vector3.zero;
            micLevel = 0;
            sMouseTarget = null;
            sTime = 0;
            sFrame = 0;
            sHold = 0;
            Time.timeScale = 1;
            Time.sDeltaTime = 1f / 60;
            sPendingScene = null;
            sActiveScene = default;
            SceneManager.Clear();
            CryptoPrefs.Reload();
            GoogleMobileAds.Api.MobileAds.Reset();
            IAPNative.AnswerPaid(false);
        }

        // On a left press remember the collider's object under the mouse; on release over the same object
        // send it OnMouseUpAsButton.
        static void MouseMessages()
        {
            // Only a left-button press and release matter, and only OnMouseUpAsButton is ever
            // sent; Unity also sends OnMouseDown, OnMouseUp, OnMouseDrag and the enter, over and
            // exit messages, which no component receives here.
            if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0))
            {
                return;
            }
            GameObject hitObj = null;
            Camera cam = Camera.main;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(mousePosition), out RaycastHit hit))
            {
                hitObj = hit.collider.gameObject;
            }
            if (Input.GetMouseButtonDown(0))
            {
                sMouseTarget = hitObj;
                return;
            }
            if (hitObj != null && hitObj == sMouseTarget)
            {
                hitObj.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
            }
            sMouseTarget = null;
        }

        // Start for every enabled component that hasn't had it, also those that appear meanwhile.
        static void StartNew()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour m in sBehaviours.ToArray())
                {
                    if (m.mOnEnabled && !m.mStarted && !m.mDestroyed)
                    {
                        m.mStarted = true;
                        any = true;
                        Call(m, "Start", null);
                    }
                }
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in sCoroutines.ToArray())
            {
                if (!c.mDone && sFrame > c.mFrame && sTime >= c.mDue - Eps)
                {
                    Advance(c);
                }
            }
            sCoroutines.RemoveAll(c => c.mDone);
        }

        // Runs the routine to its next yield and notes what it waits for.
        internal static void Advance(Coroutine c)
        {
            c.mFrame = sFrame;
            c.mDue = 0;
            try
            {
                if (!c.mRoutine.MoveNext())
                {
                    c.mDone = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.mDone = true;
                return;
            }
            if (c.mRoutine.Current is WaitForSeconds w)
            {
                c.mDue = sTime + w.mSeconds;
            }
        }

        static void RunInvokes()
        {
            foreach (var i in sInvokes.Where(i => i.due <= sTime + Eps).OrderBy(i => i.due).ToList())
            {
                if (sInvokes.Remove(i) && !i.owner.mDestroyed && !Call(i.owner, i.method, null))
                {
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                }
            }
            sInvokes.RemoveAll(i => i.owner.mDestroyed);
        }

        static void DestroyDue()
        {
            List<(Object obj, double due)> due;
            while ((due = sDestroyQueue.FindAll(d => d.due <= sTime + Eps)).Count > 0)
            {
                sDestroyQueue.RemoveAll(d => d.due <= sTime + Eps);
                due.ForEach(d => DestroyNow(d.obj));
            }
            sObjects.RemoveAll(g => g.mDestroyed);
            sBehaviours.RemoveAll(m => m.mDestroyed);
        }

        // OnDisable then OnDestroy (for those that woke) across the object's tree, then it is gone.
        internal static void DestroyNow(Object o)
        {
            // Destroying a Transform is ignored without a word here; Unity refuses it too, but
            // logs an error.
            if (o is null || o.mDestroyed || o is Transform)
            {
                return;
            }
            List<Component> comps = new List<Component>();
            if (o is GameObject g)
            {
                comps.AddRange(g.GetComponentsInChildren<Component>(true));
            }
            else
            {
                comps.Add(o as Component);
            }
            foreach (Component c in comps)
            {
                if (c is MonoBehaviour m && m.mOnEnabled)
                {
                    m.mOnEnabled = false;
                    Call(m, "OnDisable", null);
                }
            }
            foreach (Component c in comps)
            {
                if (c is MonoBehaviour m)
                {
                    m.StopAllCoroutines();
                    if (m.mAwoken && !m.mDestroyed)
                    {
                        Call(m, "OnDestroy", null);
                    }
                }
            }
            foreach (Component c in comps)
            {
                if (c != null)
                {
                    c.mDestroyed = true;
                    c.gameObject.mDestroyed |= o is GameObject;
                }
            }
            o.mDestroyed = true;
            if (o is GameObject root)
            {
                root.transform.mParent?.mChildren.Remove(root.transform);
            }
            else if (o is Component k)
            {
                k.gameObject.mComponents.Remove(k);
            }
        }

        // Awake/OnEnable/OnDisable for the object's tree after its activation changed.
        internal static void Refresh(GameObject g)
        {
            if (sHold > 0)
            {
                return;
            }
            foreach (Component c in g.mComponents.ToArray())
            {
                (c as MonoBehaviour)?.Sync();
            }
            foreach (Transform t in g.transform.mChildren.ToArray())
            {
                Refresh(t.gameObject);
            }
        }

        // Calls a message method (private or inherited too) if the component's class has one.
        internal static bool Call(MonoBehaviour m, string name, object arg)
        {
            Type type = m.GetType();
            if (!sMethods.TryGetValue((type, name), out var e))
            {
                MethodInfo found = null;
                for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                        BindingFlags.DeclaredOnly), x => x.Name == name);
                }
                sMethods[(type, name)] = e = (found, found == null ? 0 : found.GetParameters().Length);
            }
            if (e.method == null)
            {
                return false;
            }
            try
            {
                e.method.Invoke(m, e.args == 0 ? null : new[] { arg });
            }
            catch (Exception x)
            {
                Debug.LogException(x is TargetInvocationException ? x.InnerException : x);
            }
            return true;
        }

        // A copy of the tree: objects, poses, components with their fields; references into the tree point
        // into the copy. The root goes to the scene root at the original's world pose; wakes up when complete.
        internal static GameObject Clone(GameObject src)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root;
            sHold++;
            try
            {
                root = CopyTree(src, null, map, sources);
                root.name = src.name + "(Clone)";
                root.transform.localPosition = src.transform.position;
                root.transform.localRotation = src.transform.rotation;
                foreach (Component s in sources)
                {
                    CopyFields(s, (Component)map[s], map);
                }
            }
            finally
            {
                sHold--;
            }
            Refresh(root);
            return root;
        }

        static GameObject CopyTree(GameObject s, Transform parent, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject d = new GameObject(s.name) { layer = s.layer, mActiveSelf = s.mActiveSelf };
            if (s.transform is RectTransform)
            {
                d.AddComponent(typeof(RectTransform));
            }
            d.transform.CopyFrom(s.transform);
            d.transform.mParent = parent;
            parent?.mChildren.Add(d.transform);
            map[s] = d;
            map[s.transform] = d.transform;
            foreach (Component c in s.mComponents)
            {
                if (!(c is Transform))
                {
                    map[c] = d.AddComponent(c.GetType());
                    sources.Add(c);
                }
            }
            foreach (Transform t in s.transform.mChildren)
            {
                CopyTree(t.gameObject, d.transform, map, sources);
            }
            return d;
        }

        // Copies what Unity would serialize, roughly: values, strings, object references (remapped), arrays and
        // Lists (new containers, elements remapped). Other references (dictionaries, delegates, readonly fields)
        // keep the copy's own initial values.
        static void CopyFields(Component s, Component d, Dictionary<object, object> map)
        {
            for (Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                // Every instance field is copied here, private ones included, while Unity's
                // Instantiate copies only serialized fields (public or marked SerializeField, and
                // not NonSerialized). State that a component keeps in private fields therefore
                // carries over to the copy. Instances of plain Serializable classes, which Unity
                // copies by value, keep the copy's own initial values instead.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly)
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    object v = f.GetValue(s);
                    if (v is Array a && a.Rank == 1)
                    {
                        Array b = (Array)a.Clone();
                        for (int i = 0; i < b.Length; ++i)
                        {
                            b.SetValue(Remap(b.GetValue(i), map), i);
                        }
                        v = b;
                    }
                    else if (v is IList l && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList n = (IList)Activator.CreateInstance(ft);
                        foreach (object x in l)
                        {
                            n.Add(Remap(x, map));
                        }
                        v = n;
                    }
                    else if (!(ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || v is Object))
                    {
                        continue;
                    }
                    f.SetValue(d, Remap(v, map));
                }
            }
            if (s is Behaviour sb)
            {
                ((Behaviour)d).mEnabled = sb.mEnabled;
            }
        }

        static object Remap(object v, Dictionary<object, object> map) => v != null && map.TryGetValue(v, out object n) ? n : v;
    }
}
