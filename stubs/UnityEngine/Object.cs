/*
 * Stand-in for the Unity engine (not the engine itself): Object, GameObject, Component, Behaviour,
 * MonoBehaviour, ScriptableObject and the inspector attributes. Instantiate clones a hierarchy and
 * points references inside it at the clones; Destroy happens at the end of the frame, after which
 * the object equals null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Object family: equality and the bool conversion treat a destroyed object as
    /// null, Destroy only queues the object for World, and each new GameObject registers itself and
    /// its components with World under the scene being built or the active one.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Gives only the name; Unity's ToString adds the type in parentheses.
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Copy(original, false, Vector3.zero);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation argument is dropped here, while Unity applies it to the clone.
            return Copy(original, true, position);
        }

        static T Copy<T>(T original, bool place, Vector3 position) where T : Object
        {
            Component c = original as Component;
            GameObject clone = World.Clone(c != null ? c.gameObject : original as GameObject, place, position);
            return c != null ? clone.GetComponent(c.GetType()) as T : clone as T;
        }

        public static void Destroy(Object o)
        {
            if (o)
            {
                World.destroyQueue.Add(o);
            }
        }
    }

    public class GameObject : Object
    {
        public int layer;
        internal bool active = true;
        internal List<Component> components = new List<Component>();
        internal Transform trans;
        internal string scene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            scene = World.loadingScene ?? World.activeScene;
            World.objects.Add(this);
            trans = new Transform();
            Attach(trans);
        }

        public Transform transform
        {
            get { return trans; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                return active && (trans.parentTransform == null || trans.parentTransform.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was && !now)
            {
                World.Deactivated(this);
            }
            if (!was && now)
            {
                World.Activated(this);
            }
        }

        internal void Attach(Component c)
        {
            c.go = this;
            c.name = name;
            components.Add(c);
            World.Register(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return AddComponent(typeof(T)) as T;
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c is RectTransform rt)
            {
                rt.TakeOver(trans);
                components.Remove(trans);
                trans = rt;
            }
            Attach(c);
            if (activeInHierarchy && World.loadingScene == null)
            {
                World.Awake(c);
            }
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            return GetComponent(typeof(T)) as T;
        }

        public Component GetComponent(Type type)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (type.IsInstanceOfType(components[i]) && !components[i].destroyed)
                {
                    return components[i];
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            List<T> list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, List<T> list, bool includeInactive) where T : class
        {
            if (!includeInactive && !g.activeInHierarchy)
            {
                return;
            }
            for (int i = 0; i < g.components.Count; i++)
            {
                if (g.components[i] is T t && !g.components[i].destroyed)
                {
                    list.Add(t);
                }
            }
            for (int i = 0; i < g.trans.children.Count; i++)
            {
                Collect(g.trans.children[i].gameObject, list, includeInactive);
            }
        }

        /// <summary>
        /// Inactive parents are searched here too; Unity's default call skips inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>() where T : class
        {
            Transform t = trans;
            while (t != null)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
                t = t.parentTransform;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go != null ? go.name : base.name; }
            // On an attached component this changes only a hidden field, since the getter reads
            // the GameObject's name; in Unity it renames the GameObject.
            set { base.name = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return go.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return go.GetComponent(type);
        }

        public T GetComponentInChildren<T>() where T : class
        {
            return go.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>() where T : class
        {
            return go.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            // Only stores the flag, while Unity also calls OnEnable or OnDisable when the value
            // changes on an active object.
            set { m_Enabled = value; }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && go != null && !destroyed && go.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return World.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = World.FindMethod(GetType(), methodName, 0);
            return World.StartCoroutine(this, (IEnumerator)m.Invoke(this, null));
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            // Only constructs the object; Unity also runs Awake and OnEnable on the new instance.
            return new T();
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is discarded; Unity's attribute keeps it in a field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are discarded; Unity's attribute keeps min and max in fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal float waitUntil = -1;
        internal object waitFor;
        internal int frame;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always done here; in Unity it follows the load and stays false until the load completes.
        /// </summary>
        public bool isDone = true;
    }
}
