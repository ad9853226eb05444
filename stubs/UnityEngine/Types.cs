// Stand-in for the Unity engine's values, components and services (UnityEngine) that the game's
// scripts call. The renderer is not rebuilt: a camera, a texture and a canvas draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float dx = target.x - current.x, dy = target.y - current.y, dz = target.z - current.z;
            float distance = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
            if (distance <= maxDistanceDelta)
                return target;
            float part = maxDistanceDelta / distance;
            return new Vector3(current.x + dx * part, current.y + dy * part, current.z + dz * part);
        }
    }

    public struct Quaternion
    {
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color red => new Color { r = 1, a = 1 };
        public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
    }

    public struct Rect
    {
        /// <summary>
        /// The arguments are dropped here; Unity's Rect keeps its position and size.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
        }
    }

    public enum TextureFormat
    {
        RGB24
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format;
        public bool mipmaps;

        public Texture2D(int width, int height, TextureFormat format, bool mipmaps)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            this.mipmaps = mipmaps;
        }

        /// <summary>
        /// This stub does nothing; Unity copies pixels from the active render target into the
        /// texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        /// <summary>
        /// This stub draws nothing; Unity renders the camera's view into targetTexture.
        /// </summary>
        public void Render()
        {
        }
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class Animator : Behaviour
    {
        public List<string> played = new List<string>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// This only records the state name; Unity switches the animator to that state.
        /// </summary>
        public void Play(string stateName)
        {
            played.Add(stateName);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.GetValueOrDefault(name);
        }
    }

    public class AudioSource : Behaviour
    {
    }

    public class Collider : Component
    {
    }

    public static class LayerMask
    {
        static Dictionary<string, int> layers = new Dictionary<string, int>();

        /// <summary>
        /// Each layer name gets a number of its own; the user's layers begin at 8.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name gets a new number here, whereas Unity returns -1.
            if (!layers.ContainsKey(layerName))
                layers[layerName] = 8 + layers.Count;
            return layers[layerName];
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        static HashSet<KeyCode> released = new HashSet<KeyCode>();
        static HashSet<KeyCode> up = new HashSet<KeyCode>();

        /// <summary>
        /// For the host: the key is up in the next frame, and only in that one.
        /// </summary>
        public static void Release(KeyCode key)
        {
            released.Add(key);
        }

        internal static void NextFrame()
        {
            up = released;
            released = new HashSet<KeyCode>();
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Mathf
    {
        public static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }

        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class HideInInspector : Attribute
    {
    }
}
