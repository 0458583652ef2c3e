// Stand-in for Unity's static services the scripts call: Debug (kept and printed), Application
// (OpenURL and Quit recorded and logged; absoluteURL from the GAME_PAGE_URL setting), Screen,
// Input (set by the host), LayerMask, ColorUtility, JsonUtility (fields only, on Newtonsoft.Json),
// and the attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        /// <summary>Everything the game logged since the last Host.Reset.</summary>
        public static readonly List<(LogType type, string message)> Messages = new List<(LogType, string)>();

        /// <summary>Where the log is echoed (the example prints it); null echoes nothing.</summary>
        public static TextWriter Output;

        private static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            Messages.Add((type, text));
            Output?.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        // Nothing is rendered, so debug lines draw nothing.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 direction, Color color) { }
    }

    public static class Application
    {
        /// <summary>Every address the game asked to open, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool QuitRequested { get; private set; }

        public static string absoluteURL => Environment.GetEnvironmentVariable("GAME_PAGE_URL") ?? "";

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log($"Application.OpenURL: {url}");
        }

        public static void Quit()
        {
            QuitRequested = true;
            Debug.Log("Application.Quit");
        }

        internal static void Reset()
        {
            OpenedUrls.Clear();
            QuitRequested = false;
        }
    }

    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080; Unity reports the real size of the screen or window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public enum KeyCode
    {
        Tab = 9
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static bool _mouse, _mouseLastFrame, _mouseDown;

        /// <summary>
        /// Only stored: touches are never cut to one when this is false, as Unity does.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount => touches.Length;

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        /// <summary>
        /// Only the left button (0) is modelled; buttons 1 and 2 always read false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _mouse;
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;

        /// <summary>Host: the key goes down in the next frame.</summary>
        public static void PressKey(KeyCode key) => Pressed.Add(key);

        /// <summary>Host: moves the pointer and holds or releases the left button.</summary>
        public static void SetMouse(Vector3 position, bool buttonHeld)
        {
            mousePosition = position;
            _mouse = buttonHeld;
        }

        /// <summary>Host: the fingers on the screen, none to lift them all.</summary>
        public static void SetTouches(params Vector2[] positions) =>
            touches = positions.Select(p => new Touch { position = p }).ToArray();

        internal static void BeginFrame()
        {
            Down.Clear();
            Down.UnionWith(Pressed);
            Pressed.Clear();
            _mouseDown = _mouse && !_mouseLastFrame;
            _mouseLastFrame = _mouse;
        }

        internal static void Reset()
        {
            Pressed.Clear();
            Down.Clear();
            _mouse = _mouseLastFrame = _mouseDown = false;
            mousePosition = Vector3.zero;
            touches = new Touch[0];
        }
    }

    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] BuiltInLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public int value;

        /// <summary>
        /// Only these built-in layer names are looked up; a layer named in the project's settings,
        /// which Unity's GetMask finds, adds no bit here.
        /// </summary>
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(n => Array.IndexOf(BuiltInLayers, n)).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | 1 << i);

        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return $"{c.r:X2}{c.g:X2}{c.b:X2}{c.a:X2}";
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) =>
            obj == null || !Serializer.IsPlainSerializable(obj.GetType()) && !(obj is MonoBehaviour) && !(obj is ScriptableObject)
                ? "{}"
                : ToToken(obj, obj.GetType()).ToString(Newtonsoft.Json.Formatting.None);

        public static T FromJson<T>(string json)
        {
            var result = Activator.CreateInstance(typeof(T), true);
            if (!string.IsNullOrEmpty(json)) result = Fill(result, JObject.Parse(json));
            return (T)result;
        }

        private static JToken ToToken(object value, Type type)
        {
            if (type == typeof(string)) return new JValue((string)value ?? "");
            if (type.IsEnum) return new JValue(Convert.ToInt32(value));
            if (type.IsPrimitive) return new JValue(value);
            if (Serializer.ElementType(type) is { } element)
                return new JArray(((IEnumerable)value ?? new object[0]).Cast<object>().Select(v => ToToken(v, element)));
            if (typeof(Object).IsAssignableFrom(type)) return new JObject(new JProperty("instanceID", (value as Object)?.GetInstanceID() ?? 0));
            var json = new JObject();
            foreach (var f in Serializer.SerializedFieldsOf(type))
                json[f.Name] = ToToken(f.GetValue(value), f.FieldType);
            return json;
        }

        private static object Fill(object target, JObject json)
        {
            foreach (var f in Serializer.SerializedFieldsOf(target.GetType()))
            {
                if (!json.TryGetValue(f.Name, out var token) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(target, Serializer.IsPlainSerializable(f.FieldType) && token is JObject inner
                    ? Fill(Activator.CreateInstance(f.FieldType, true), inner)
                    : token.ToObject(f.FieldType));
            }

            return target;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped; Unity's HeaderAttribute keeps it in header, as the other inspector
        /// attributes keep their arguments.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute
    {
        public MultilineAttribute(int lines) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type;
        /// <summary>
        /// Takes one type only; Unity's RequireComponent also takes two or three and keeps them in
        /// m_Type0 to m_Type2.
        /// </summary>
        public RequireComponent(Type type) => m_Type = type;
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is dropped and nothing here reads it; Unity's serializer uses it to load a
        /// value saved under the field's former name.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
