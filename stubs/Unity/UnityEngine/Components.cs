// Stand-in for the built-in Unity components and assets the scripts use: Animation with named
// clips that play for their length (no curves: nothing is rendered), AudioSource and AudioClip,
// Camera, Canvas, CanvasGroup, 2D colliders with trigger contacts, LineRenderer, Material,
// Shader, Sprite.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        [SerializeField] private float m_Length;

        public AnimationClip() { }

        /// <summary>Host: a clip with a name and a length, in place of imported curves.</summary>
        public AnimationClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length => m_Length;
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] private List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] private AnimationClip m_Clip;
        private AnimationClip _playing;
        private float _startTime;

        public AnimationClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public bool isPlaying => _playing != null && Time.time < _startTime + _playing.length;

        public bool IsPlaying(string name) => isPlaying && _playing.name == name;

        public AnimationClip GetClip(string name) => m_Clips.Find(c => c.name == name);

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            m_Clips.Add(clip);
        }

        public bool Play() => Play(m_Clip);

        public bool Play(string animation)
        {
            var found = GetClip(animation);
            if (found == null) Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!");
            return Play(found);
        }

        private bool Play(AnimationClip clip)
        {
            if (clip == null || !gameObject.activeInHierarchy) return false;
            _playing = clip;
            _startTime = Time.time;
            return true;
        }
    }

    public sealed class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        public AudioClip() { }

        /// <summary>Host: a clip with a name and a length, in place of imported sound.</summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length => m_Length;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private float m_Volume = 1;
        private float _playUntil = -1;

        /// <summary>Every clip this source started, in order (nothing is heard here).</summary>
        public readonly List<AudioClip> PlayedClips = new List<AudioClip>();

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public bool isPlaying => Time.time < _playUntil;

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            PlayedClips.Add(clip);
            _playUntil = Mathf.Max(_playUntil, Time.time + clip.length);
        }

        public void Stop() => _playUntil = -1;
    }

    public sealed class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;

        public static Camera main => Object.FindObjectOfType<Camera>();

        // The canvas is laid out in screen pixels here, so a screen point is its world point.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Collider2D : Behaviour
    {
        internal virtual Rect WorldRect => new Rect(transform.position.x, transform.position.y, 0, 0);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal override Rect WorldRect
        {
            get
            {
                var center = transform.TransformPoint(offset);
                var scale = transform.lossyScale;
                float w = Mathf.Abs(size.x * scale.x), h = Mathf.Abs(size.y * scale.y);
                return new Rect(center.x - w / 2, center.y - h / 2, w, h);
            }
        }
    }

    internal static class Physics2D
    {
        // Each frame, every pair of enabled colliders whose world rects overlap gets
        // OnTriggerStay2D on both sides.
        internal static void Step()
        {
            var colliders = Engine.LiveComponents().OfType<Collider2D>().Where(c => c.enabled).ToList();
            for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider2D a = colliders[i], b = colliders[j];
                if (a.gameObject == b.gameObject || !a.WorldRect.Overlaps(b.WorldRect)) continue;
                foreach (var mb in a.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnTriggerStay2D", b);
                foreach (var mb in b.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnTriggerStay2D", a);
            }
        }
    }

    public sealed class LineRenderer : Behaviour
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError($"LineRenderer.SetPosition index out of bounds: {index}");
                return;
            }

            m_Positions[index] = position;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out var id)) Ids[name] = id = Ids.Count + 1;
            return id;
        }
    }

    public sealed class Material : Object
    {
        private readonly Dictionary<int, float> _values = new Dictionary<int, float>();

        public Material(Shader shader) { }

        public Material(Material source)
        {
            name = source.name;
            foreach (var pair in source._values) _values[pair.Key] = pair.Value;
        }

        public void SetFloat(int id, float value) => _values[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int id) => _values.TryGetValue(id, out var v) ? v : 0;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetInt(string name, int value) => SetFloat(name, value);
        public int GetInt(string name) => (int)GetFloat(name);
    }

    public sealed class Sprite : Object { }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        Disabled,
        Never,
        Less,
        Equal,
        LessEqual,
        Greater,
        NotEqual,
        GreaterEqual,
        Always
    }
}

namespace UnityEngine.SceneManagement
{
    // Imported by two scripts that call nothing from it; the game runs in the one scene the host
    // opens.
    public static class SceneManager { }
}

namespace UnityEngine.SocialPlatforms
{
    // Imported by one script that calls nothing from it; this type only makes the namespace exist.
    public interface ISocialPlatform { }
}
