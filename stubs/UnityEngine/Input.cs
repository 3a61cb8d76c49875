// Stand-in for the Unity engine: input, the console log, layers, the screen, the cursor and the
// attributes that the scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Escape, Space, Return, Tab,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical":
                    return Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
                default:
                    throw new ArgumentException($"Input Axis {axisName} is not setup.");
            }
        }

        static float Axis(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;

        internal static void Set(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Clear()
        {
            held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    [Serializable]
    public struct LayerMask
    {
        static string[] names;

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        // The layers are read from the project's TagManager.asset, copied next to the program.
        static string[] Names()
        {
            if (names != null) return names;
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"));
            return names = lines.SkipWhile(l => l.Trim() != "layers:").Skip(1).TakeWhile(l => l.StartsWith("  -")).Select(l => l.Substring(3).Trim()).ToArray();
        }

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names(), layerName);

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed fields that any code may overwrite; in Unity these are read-only properties that
        /// follow the real window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        /// <summary>
        /// Setting these only stores the value here; in Unity it shows, hides or locks the system
        /// cursor.
        /// </summary>
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped, as are the arguments of the attributes below; Unity's
        /// versions keep them in public fields such as header, tooltip, min and max.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : Attribute
    {
        public MinAttribute(float min)
        {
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

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public readonly Type m_Type1;
        public readonly Type m_Type2;

        public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }
}
