/*
 * Stand-in for the Unity engine: Camera, sprites, audio, UI images and sliders, and scene
 * loading. Nothing is drawn or heard; sounds played are printed in the trace.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The camera drawing now; set only while the frame's cameras draw.
        /// </summary>
        public static Camera current;
        public float orthographicSize = 5;

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }
    }

    /// <summary>
    /// A blank picture with a name; the pivot is in pixels.
    /// </summary>
    public class Sprite : Object
    {
        public Vector2 pivot;
        public float pixelsPerUnit = 100;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        [SerializeField]
        float m_Volume = 1;

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Printed only when heard: a source at volume 0 is silent.
        /// </summary>
        public void Play()
        {
            if (m_Volume > 0)
            {
                World.Print("sound " + name + ": " + (clip != null ? clip.name : "none"));
            }
        }

        public void Stop()
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Slider : Behaviour
    {
        public float minValue;
        public float maxValue = 1;
        [SerializeField]
        float m_Value;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        /// <summary>
        /// What a scene file would hold: each scene's name with the code that builds it.
        /// </summary>
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                for (int i = 0; i < World.objects.Count; i++)
                {
                    if (World.objects[i].transform.parentTransform == null)
                    {
                        Object.Destroy(World.objects[i]);
                    }
                }
                World.activeScene = sceneName;
            }
            World.Print("load scene " + sceneName);
            World.Build(sceneName, scenes[sceneName]);
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            World.Print("unload scene " + sceneName);
            World.Unload(sceneName);
            return new AsyncOperation();
        }
    }
}
