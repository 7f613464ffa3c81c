/*
 * Small builders for the start program: objects with components, blank sprites and clips, the
 * animator states, and the helper that gives every empty reference field a named child.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// Small builders shared by the data and fighter code. Event, Active, State and Keep are
    /// extension methods that return what they were given, so calls chain onto one clip, state or
    /// controller. State and Controller set a controller's default to the first state added. Fill
    /// uses reflection to give a target's empty public reference fields new named objects,
    /// components or sprites.
    /// </summary>
    public static class Make
    {
        public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0)
        {
            GameObject g = new GameObject(name);
            if (parent != null)
            {
                // The parent is set before localPosition, so x and y are relative to it; with a
                // null parent the object stays at the root.
                g.transform.parent = parent;
            }
            g.transform.localPosition = new Vector3(x, y, 0);
            return g;
        }

        public static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
        {
            return Obj(name, parent, x, y).AddComponent<T>();
        }

        public static Sprite Sprite(string name)
        {
            Sprite s = new Sprite();
            s.name = name;
            // At 32 pixels per unit, a pivot of 16 pixels each way sits half a unit from the
            // sprite's origin corner.
            s.pivot = new Vector2(16, 16);
            s.pixelsPerUnit = 32;
            return s;
        }

        public static BoxCollider2D Box(GameObject g, float w, float h, float x, float y, bool trigger, int layer)
        {
            BoxCollider2D b = g.AddComponent<BoxCollider2D>();
            b.size = new Vector2(w, h);
            b.offset = new Vector2(x, y);
            b.isTrigger = trigger;
            // The layer belongs to the whole object, so the last Box call on an object decides it.
            g.layer = layer;
            return b;
        }

        public static AnimationClip Clip(string name, float length, bool loop = false)
        {
            AnimationClip c = new AnimationClip();
            c.name = name;
            c.length = length;
            c.loop = loop;
            return c;
        }

        /// <summary>
        /// Adds an event; the argument is an int, float or string, or none.
        /// </summary>
        public static AnimationClip Event(this AnimationClip c, float time, string function, object arg = null)
        {
            AnimationEvent e = new AnimationEvent();
            e.time = time;
            e.functionName = function;
            // Only the parameter matching the argument's runtime type is set. Passing 2 sets
            // intParameter to 2, while a double or long argument sets none.
            if (arg is int i)
            {
                e.intParameter = i;
            }
            if (arg is float f)
            {
                e.floatParameter = f;
            }
            if (arg is string s)
            {
                e.stringParameter = s;
            }
            c.events.Add(e);
            return c;
        }

        public static AnimationClip Active(this AnimationClip c, string child, float from, float to)
        {
            ActiveCurve a = new ActiveCurve();
            a.child = child;
            a.from = from;
            a.to = to;
            c.curves.Add(a);
            return c;
        }

        public static AnimatorState State(this RuntimeAnimatorController rc, AnimationClip clip, string next = null)
        {
            AnimatorState s = new AnimatorState();
            s.name = clip.name;
            s.clip = clip;
            s.next = next;
            // States are keyed by clip name, so a second clip with the same name replaces the
            // first.
            rc.states[s.name] = s;
            // The first state added becomes the default, and later calls leave it alone.
            if (rc.defaultState == null)
            {
                rc.defaultState = s.name;
            }
            return s;
        }

        public static AnimatorState Keep(this AnimatorState s, string boolName, bool status)
        {
            // Each call adds a new KeepBool, so keeping the same bool twice adds two behaviours.
            KeepBool k = ScriptableObject.CreateInstance<KeepBool>();
            k.boolName = boolName;
            k.status = status;
            s.behaviours.Add(k);
            return s;
        }

        /// <summary>
        /// A controller whose states are the given names, each a clip of the given length.
        /// </summary>
        public static RuntimeAnimatorController Controller(float length, params string[] names)
        {
            RuntimeAnimatorController rc = new RuntimeAnimatorController();
            for (int i = 0; i < names.Length; i++)
            {
                // These states name no next state, and the first one is the default.
                rc.State(Clip(names[i], length));
            }
            return rc;
        }

        public static Animator Animated(GameObject g, RuntimeAnimatorController rc)
        {
            Animator a = g.AddComponent<Animator>();
            a.runtimeAnimatorController = rc;
            return a;
        }

        /// <summary>
        /// Gives each empty public reference field of target (all of them when no names are given)
        /// a child of parent named after the field, with the field's component, or a blank sprite.
        /// </summary>
        public static void Fill(object target, Transform parent, params string[] names)
        {
            // Only public instance fields are considered.
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                // When names are given, any field not among them is skipped.
                if (names.Length > 0 && Array.IndexOf(names, f.Name) < 0)
                {
                    continue;
                }
                // Fields that already hold a value are left as they are.
                if (f.GetValue(target) != null)
                {
                    continue;
                }
                if (f.FieldType == typeof(Sprite))
                {
                    f.SetValue(target, Sprite(f.Name));
                }
                else if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(target, Obj(f.Name, parent));
                }
                else if (f.FieldType == typeof(Transform))
                {
                    // Transform is tested before the general Component case, so it gets the new
                    // object's own transform instead of a call to AddComponent.
                    f.SetValue(target, Obj(f.Name, parent).transform);
                }
                else if (f.FieldType.IsSubclassOf(typeof(Component)))
                {
                    // Fields of any other type, such as strings and arrays, fall through every
                    // case and stay empty.
                    f.SetValue(target, Obj(f.Name, parent).AddComponent(f.FieldType));
                }
            }
        }
    }
}
