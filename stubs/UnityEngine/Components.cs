// Stand-in for the Unity engine's built-in components that the scripts use: sprites and their
// renderers and masks (bounds from the sprite's size, the scale and the position), 2D colliders,
// the camera, the animator (bools, a clip event that the host ties to a bool, and an object that
// the host keeps active only while a bool is true), legacy animation and audio sources (each
// playing until its clip's length has passed) and line renderers.
// Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Bounds bounds { get; }

        internal Sprite(string name, float width, float height)
        {
            this.name = name;
            bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0));
        }
    }

    public class Renderer : Component
    {
        public Sprite sprite { get; set; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        public Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var size = sprite == null ? Vector3.zero : sprite.bounds.size;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class SpriteMask : Renderer { }

    /// <summary>Its bounds are those of the SpriteRenderer on the same object.</summary>
    public class Collider2D : Behaviour
    {
        public Bounds bounds
        {
            get
            {
                var renderer = GetComponent<SpriteRenderer>();
                return renderer == null ? new Bounds(transform.position, Vector3.zero) : renderer.bounds;
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main
        {
            get { return Engine.components.OfType<Camera>().FirstOrDefault(Engine.isLive); }
        }

        /// <summary>Orthographic: the screen's centre is the camera's position, its height twice the size.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = orthographicSize * 2 / Screen.height;
            var at = transform.position;
            return new Vector3(at.x + (position.x - Screen.width / 2f) * unitsPerPixel, at.y + (position.y - Screen.height / 2f) * unitsPerPixel, at.z + position.z);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, (float length, string function)> clipEvents = new Dictionary<string, (float, string)>();
        readonly Dictionary<string, float> clipEnds = new Dictionary<string, float>();
        string activeWhile;

        public bool GetBool(string name) { return bools.TryGetValue(name, out var value) && value; }

        public void SetBool(string name, bool value)
        {
            if (value && !GetBool(name) && clipEvents.TryGetValue(name, out var clip)) clipEnds[name] = Time.time + clip.length;
            if (!value) clipEnds.Remove(name);
            bools[name] = value;
            if (name == activeWhile) gameObject.SetActive(value);
        }

        /// <summary>The host's hook: the clip that the bool starts lasts length seconds and then calls function.</summary>
        public void addClipEvent(string boolName, float length, string function) { clipEvents[boolName] = (length, function); }

        /// <summary>The host's hook: the object is active only while the bool is true, as when its clip takes it off the screen.</summary>
        public void keepActiveWhile(string boolName)
        {
            activeWhile = boolName;
            gameObject.SetActive(GetBool(boolName));
        }

        internal void step()
        {
            foreach (var end in clipEnds.ToList())
            {
                if (Time.time + 1e-4f < end.Value) continue;
                clipEnds.Remove(end.Key);
                Engine.sendToObject(gameObject, clipEvents[end.Key].function);
            }
        }
    }

    public class AnimationClip : Object
    {
        /// <summary>Set by the host, as the clip's keys set it in the engine.</summary>
        public float length { get; set; }
    }

    public class Animation : Behaviour
    {
        float startedAt;
        bool played;

        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return played && clip != null && Time.time < startedAt + clip.length; } }

        public void Play()
        {
            played = true;
            startedAt = Time.time;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        float startedAt;
        bool played;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get { return played && clip != null && (loop || Time.time < startedAt + clip.length); } }

        public void Play()
        {
            played = true;
            startedAt = Time.time;
        }

        public void Stop() { played = false; }
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];

        public int numCornerVertices { get; set; }

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPositions(Vector3[] newPositions) { Array.Copy(newPositions, positions, positions.Length); }
    }
}
