// Stand-in for Unity's art, audio and asset types (Sprite, SpriteRenderer, Material, ParticleSystem,
// Animator, AudioSource, AudioClip, TextAsset, PolygonCollider2D, CanvasGroup): plain data holders
// with no rendering or sound; AudioSource.Play only records what plays.
using System;

namespace UnityEngine
{
    /// <summary>A blank picture of 1x1 pixel at 100 pixels per unit; no pixels are kept.</summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }

        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(0.01f, 0.01f, 0.2f)); } }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    // Nothing reads a material's colours or a particle system's state, so they keep none.
    public class Material : Object
    {
        internal Material(string name) { this.name = name; }

        public void SetColor(string name, Color value) { }
    }

    public class ParticleSystem : Component
    {
        public EmissionModule emission { get { return new EmissionModule(); } }

        public void Play() { }

        public void Stop() { }

        public struct Burst
        {
            public Burst(float _time, float _count) { }
        }

        public struct EmissionModule
        {
            public void SetBurst(int index, Burst burst) { }
        }
    }

    public class Animator : Behaviour
    {
    }

    public class AudioClip : Object
    {
        internal AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Stand-in hook: raised by every Play, so the host can print what plays.</summary>
        public static event Action<AudioSource> Played;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            Played?.Invoke(this);
        }

        public void Stop() { isPlaying = false; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    /// <summary>A polygon given by points in local space (a unit square by default), placed by the
    /// transform's position and scale; rotation is ignored as in the core's Transform.</summary>
    public class PolygonCollider2D : Behaviour
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        Vector2 World(Vector2 p) { return transform.position + Vector3.Scale(transform.lossyScale, p); }

        public Bounds bounds
        {
            get
            {
                Vector2 min = World(points[0]), max = min;
                foreach (Vector2 p in points)
                {
                    Vector2 w = World(p);
                    min = new Vector2(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y));
                    max = new Vector2(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y));
                }
                return new Bounds((min + max) / 2f, max - min);
            }
        }

        /// <summary>Even-odd test of the point against the polygon's edges.</summary>
        public bool OverlapPoint(Vector2 point)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = World(points[i]), b = World(points[j]);
                if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
