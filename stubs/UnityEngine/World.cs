/*
 * Stand-in for the Unity engine: the player loop. Holds every live object, sends the messages by
 * name (private methods too), runs coroutines, clones and destroys hierarchies, and prints the
 * trace of what a player would see and hear when Trace is on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class World
    {
        /// <summary>
        /// When true, plays, sounds, scene loads, logs and page calls are printed, stamped with
        /// game time.
        /// </summary>
        public static bool Trace;
        public static Action<string> Output = Console.WriteLine;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Animator> animators = new List<Animator>();
        internal static List<Camera> cameras = new List<Camera>();
        internal static List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static List<Collider2D> colliders = new List<Collider2D>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static string loadingScene;
        internal static string activeScene = "";
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal static void Print(string line)
        {
            if (Trace)
            {
                Output(Time.time.ToString("0.00").PadLeft(7) + "  " + line);
            }
        }

        /// <summary>
        /// Forgets every object and resets time, input and scenes, so a new game can be built.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            animators.Clear();
            cameras.Clear();
            bodies.Clear();
            colliders.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Physics2D.contacts.Clear();
            loadingScene = null;
            activeScene = "";
            Time.Reset();
            Input.Reset();
            Camera.current = null;
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour m)
            {
                behaviours.Add(m);
            }
            if (c is Animator a)
            {
                animators.Add(a);
            }
            if (c is Camera cam)
            {
                cameras.Add(cam);
            }
            if (c is Rigidbody2D r)
            {
                bodies.Add(r);
            }
            if (c is Collider2D col)
            {
                colliders.Add(col);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + ":" + name + ":" + parameters;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && (parameters < 0 || m.GetParameters().Length == parameters))
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), message, args.Length);
            if (m != null)
            {
                m.Invoke(c, args.Length == 0 ? null : args);
            }
        }

        internal static void Awake(Component c)
        {
            if (c.awoken)
            {
                return;
            }
            c.awoken = true;
            if (c is MonoBehaviour)
            {
                // Only Awake is sent here; Unity would also send OnEnable after Awake to each
                // enabled behaviour of an object that becomes active.
                Send(c, "Awake");
            }
            if (c is Animator a)
            {
                a.Restart();
            }
        }

        internal static void Activated(GameObject g)
        {
            if (loadingScene != null)
            {
                return;
            }
            List<Component> list = new List<Component>();
            CollectComponents(g, list);
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].awoken)
                {
                    Awake(list[i]);
                }
                else if (list[i] is Animator a)
                {
                    a.Restart();
                }
            }
        }

        internal static void Deactivated(GameObject g)
        {
            List<Component> list = new List<Component>();
            CollectComponents(g, list);
            for (int i = 0; i < coroutines.Count; i++)
            {
                if (list.Contains(coroutines[i].owner))
                {
                    coroutines[i].done = true;
                }
            }
        }

        /// <summary>
        /// The components of g and of its descendants that are active themselves.
        /// </summary>
        static void CollectComponents(GameObject g, List<Component> list, bool root = true)
        {
            if (!root && !g.activeSelf)
            {
                return;
            }
            list.AddRange(g.components);
            for (int i = 0; i < g.transform.children.Count; i++)
            {
                CollectComponents(g.transform.children[i].gameObject, list, false);
            }
        }

        internal static bool Live(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.go.activeInHierarchy;
        }

        /// <summary>
        /// One frame of 1/60 s scaled by Time.timeScale: key edges, Start, the fixed steps with
        /// physics, Update, coroutines, animators, LateUpdate, camera drawing, then destroys.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            // Unlike Unity, which measures each frame's real duration, every frame here lasts
            // exactly 1/60 s before timeScale, so at timeScale 0.5 a frame adds about 0.00833 s to
            // Time.time.
            Time.frameDelta = (1f / 60f) * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.NextFrame();
            CallStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 0.00001f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallAll("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            CallAll("Update");
            RunCoroutines();
            Animator[] anims = animators.ToArray();
            for (int i = 0; i < anims.Length; i++)
            {
                if (Live(anims[i]))
                {
                    anims[i].Tick(Time.deltaTime);
                }
            }
            CallAll("LateUpdate");
            DrawCameras();
            Destroys();
        }

        static void CallStarts()
        {
            MonoBehaviour[] all = behaviours.ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i].awoken && !all[i].started && Live(all[i]))
                {
                    all[i].started = true;
                    Send(all[i], "Start");
                }
            }
        }

        static void CallAll(string message)
        {
            MonoBehaviour[] all = behaviours.ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i].started && Live(all[i]))
                {
                    Send(all[i], message);
                }
            }
        }

        static void DrawCameras()
        {
            Camera[] cams = cameras.ToArray();
            for (int c = 0; c < cams.Length; c++)
            {
                if (!Live(cams[c]))
                {
                    continue;
                }
                Camera.current = cams[c];
                MonoBehaviour[] all = behaviours.ToArray();
                for (int i = 0; i < all.Length; i++)
                {
                    SpriteRenderer r = all[i].started && Live(all[i]) ? all[i].GetComponent<SpriteRenderer>() : null;
                    if (r != null && r.enabled)
                    {
                        // Unity sends OnWillRenderObject only for objects a camera can see; here
                        // it goes to every started, live behaviour on an object with an enabled
                        // SpriteRenderer, once per live camera, with no visibility test.
                        Send(all[i], "OnWillRenderObject");
                    }
                }
                for (int i = 0; i < all.Length; i++)
                {
                    if (all[i].started && Live(all[i]))
                    {
                        Send(all[i], "OnRenderObject");
                    }
                }
                Camera.current = null;
            }
        }

        static void Destroys()
        {
            Object[] queue = destroyQueue.ToArray();
            destroyQueue.Clear();
            // No OnDisable or OnDestroy message is sent to what is destroyed here, where Unity
            // sends them.
            for (int i = 0; i < queue.Length; i++)
            {
                if (queue[i] is GameObject g)
                {
                    if (g.transform.parentTransform != null)
                    {
                        g.transform.parentTransform.children.Remove(g.transform);
                    }
                    MarkDestroyed(g);
                }
                else if (queue[i] is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
            if (queue.Length > 0)
            {
                objects.RemoveAll(o => o.destroyed);
                behaviours.RemoveAll(o => o.destroyed);
                animators.RemoveAll(o => o.destroyed);
                cameras.RemoveAll(o => o.destroyed);
                bodies.RemoveAll(o => o.destroyed);
                colliders.RemoveAll(o => o.destroyed);
                coroutines.RemoveAll(o => o.owner.destroyed);
            }
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            for (int i = 0; i < g.components.Count; i++)
            {
                g.components[i].destroyed = true;
            }
            for (int i = 0; i < g.transform.children.Count; i++)
            {
                MarkDestroyed(g.transform.children[i].gameObject);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.frame = Time.frameCount;
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.waitFor = null;
            c.waitUntil = -1;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                if (!top.MoveNext())
                {
                    c.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w)
                {
                    c.waitUntil = Time.time + w.seconds;
                }
                else
                {
                    // Any other yielded value, such as WaitForFixedUpdate or WaitForEndOfFrame,
                    // lands here and simply resumes on the next frame's coroutine pass after
                    // Update, not at the point where Unity would resume it.
                    c.waitFor = y;
                }
                c.frame = Time.frameCount;
                return;
            }
            c.done = true;
        }

        static void RunCoroutines()
        {
            Coroutine[] all = coroutines.ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                Coroutine c = all[i];
                if (c.done || c.owner.destroyed || !c.owner.go.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (c.waitUntil >= 0 ? Time.time + 0.00001f < c.waitUntil : c.frame == Time.frameCount)
                {
                    continue;
                }
                if (c.waitFor is Coroutine other && !other.done)
                {
                    continue;
                }
                if (c.waitFor is AsyncOperation op && !op.isDone)
                {
                    continue;
                }
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// Clones a hierarchy, copying public and [SerializeField] fields (not delegates), with
        /// references into the original hierarchy pointed at the clones.
        /// </summary>
        internal static GameObject Clone(GameObject source, bool place, Vector3 position)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneObject(source, null, map);
            root.name = source.name + "(Clone)";
            if (place)
            {
                root.transform.position = position;
            }
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            if (root.activeInHierarchy)
            {
                Activated(root);
            }
            return root;
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            string saved = loadingScene;
            loadingScene = "clone";
            GameObject g = new GameObject(source.name);
            loadingScene = saved;
            g.scene = activeScene;
            g.layer = source.layer;
            g.active = source.active;
            map[source] = g;
            for (int i = 0; i < source.components.Count; i++)
            {
                Component c = source.components[i];
                if (c is Transform t)
                {
                    Transform nt = g.transform;
                    if (t is RectTransform)
                    {
                        nt = (Transform)g.AddComponent(typeof(RectTransform));
                    }
                    nt.localPosition = t.localPosition;
                    nt.localScale = t.localScale;
                    map[t] = nt;
                    continue;
                }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            if (parent != null)
            {
                g.transform.parentTransform = parent;
                parent.children.Add(g.transform);
            }
            for (int i = 0; i < source.transform.children.Count; i++)
            {
                CloneObject(source.transform.children[i].gameObject, g.transform, map);
            }
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (value is Array a && a.GetType().GetElementType().IsSubclassOf(typeof(Object)))
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(MapValue(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is Array plain)
            {
                return plain.Clone();
            }
            // Unity's Instantiate copies serialized lists and serializable class fields as new
            // objects and remaps their references into the cloned hierarchy; here only arrays are
            // copied, so a List or other class-typed field is shared by original and clone and its
            // elements still point into the original hierarchy.
            return value;
        }

        /// <summary>
        /// Builds a scene with the given code; the objects it creates wake only once all of them
        /// exist.
        /// </summary>
        internal static void Build(string scene, Action build)
        {
            int first = objects.Count;
            loadingScene = scene;
            build();
            loadingScene = null;
            GameObject[] made = objects.GetRange(first, objects.Count - first).ToArray();
            for (int i = 0; i < made.Length; i++)
            {
                made[i].scene = scene;
            }
            for (int i = 0; i < made.Length; i++)
            {
                if (made[i].transform.parentTransform == null && made[i].activeInHierarchy)
                {
                    Activated(made[i]);
                }
            }
        }

        internal static void Unload(string scene)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].scene == scene && objects[i].transform.parentTransform == null)
                {
                    Object.Destroy(objects[i]);
                }
            }
        }
    }

    public static class Time
    {
        public static float time;
        public static float timeScale = 1;
        public static float fixedTime;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount;
        internal static bool inFixedStep;
        internal static float frameDelta;

        /// <summary>
        /// The frame's scaled time, or the fixed step inside FixedUpdate.
        /// </summary>
        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
        }

        internal static void Reset()
        {
            time = 0;
            frameDelta = 0;
            timeScale = 1;
            fixedTime = 0;
            frameCount = 0;
            inFixedStep = false;
        }
    }

    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            // The fullscreen flag is ignored.
            width = w;
            height = h;
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        WebGLPlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            // Fixed to WebGLPlayer on any machine, where Unity reports the platform actually
            // running.
            get { return RuntimePlatform.WebGLPlayer; }
        }

        public static void OpenURL(string url)
        {
            // Only printed to the trace; nothing is opened, unlike Unity.
            World.Print("open url " + url);
        }

        public static void ExternalEval(string script)
        {
            // The script is printed, not evaluated in a page as Unity's WebGL player would.
            World.Print("page eval " + script);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            World.Print("log " + message);
        }

        /// <summary>
        /// Empty: nothing is drawn, where Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }
    }
}
