// A stand-in for the Unity engine, not the engine itself: input, time, logging, attributes and
// the rendering types the scripts hold. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Space = 32,
        A = 97,
        D = 100,
        E = 101,
        Q = 113,
        Mouse0 = 323,
        Mouse1 = 324
    }

    /// <summary>
    /// The host presses and releases keys and mouse buttons between frames.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return pressed.Contains(KeyCode.Mouse0 + button);
        }

        public static void Press(KeyCode key)
        {
            if(held.Add(key)) pressed.Add(key);
        }

        public static void Release(KeyCode key)
        {
            held.Remove(key);
        }

        internal static void ReleaseAll()
        {
            held.Clear();
            mousePosition = new Vector3();
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            mouseScrollDelta = new Vector2();
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step per frame, set by the host.
        /// </summary>
        public static float deltaTime = 1f / 60f;
    }

    public static class Application
    {
        /// <summary>
        /// A folder set by the host.
        /// </summary>
        public static string persistentDataPath = ".";
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored here, so AddComponent adds no required component, unlike Unity,
        /// which adds it.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class Material : Object
    {
        public Color color = new Color(1f, 1f, 1f);

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];

        public int vertexCount
        {
            get { return vertices.Length; }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }
}
