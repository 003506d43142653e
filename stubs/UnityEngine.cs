// Stand-in for the Unity engine: objects, assets, fonts, time and the frame loop that updates
// every live MonoBehaviour. Nothing is drawn.
using System;
using System.Linq;
using System.Reflection;
using Il2CppInterop.Runtime.InteropTypes.Arrays;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }

    public class Object
    {
        internal static readonly System.Collections.Generic.List<Object> Live = new System.Collections.Generic.List<Object>();

        /// <summary>
        /// Every object made is recorded, so that Resources finds it.
        /// </summary>
        public Object()
        {
            Live.Add(this);
        }

        public string name { get; set; }

        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// Nothing is unloaded here, so every object already stays.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>
        /// The object is no longer live, so Resources no longer finds it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Live.Remove(obj);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class MonoBehaviour : Object
    {
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Time
    {
        public static float unscaledDeltaTime { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Every live object of type T, subclasses included.
        /// </summary>
        public static Il2CppArrayBase<T> FindObjectsOfTypeAll<T>() where T : Object
        {
            return new Il2CppArrayBase<T>(Object.Live.OfType<T>().ToArray());
        }

        /// <summary>
        /// All assets are already in memory, so loading finds the live ones.
        /// </summary>
        public static Il2CppArrayBase<T> LoadAll<T>(string path) where T : Object
        {
            return FindObjectsOfTypeAll<T>();
        }
    }

    public class Font : Object
    {
        /// <summary>
        /// Names the font after its file; no glyphs are read.
        /// </summary>
        public static void Internal_CreateFontFromPath(Font font, string path)
        {
            font.name = System.IO.Path.GetFileNameWithoutExtension(path.Replace('\\', '/'));
        }
    }

    /// <summary>
    /// Runs frames as the engine does: sets the frame time and calls Update() on every live
    /// MonoBehaviour, private ones included.
    /// </summary>
    public static class FrameLoop
    {
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float elapsed = 0f; elapsed < seconds; elapsed += deltaTime)
            {
                Time.unscaledDeltaTime = deltaTime;
                foreach (var behaviour in Object.Live.OfType<MonoBehaviour>().ToArray())
                {
                    behaviour.GetType()
                        .GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?.Invoke(behaviour, null);
                }
            }
        }
    }
}

namespace UnityEngine.TextCore
{
    public struct FaceInfo
    {
        public int pointSize;
        public float scale;
        public float lineHeight;
        public float ascentLine;
        public float capLine;
        public float meanLine;
        public float descentLine;
    }
}

namespace UnityEngine.TextCore.LowLevel
{
    public enum GlyphRenderMode
    {
        SDFAA = 4169
    }
}
