// Stand-in for Unity's rendering, particles and audio: plain state holders (nothing is drawn or played),
// except what the game reads back: sprite and renderer bounds, the camera's view and the frustum test.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
        readonly Vector2 size;
        /// <summary>A blank placeholder of that size in world units.</summary>
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            size = new Vector2(width, height);
        }
        /// <summary>
        /// The box is centred on the origin, so no pivot offset is applied, unlike Unity's sprite
        /// bounds.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f));
    }

    public class Material : Object
    {
        public void SetColor(string property, Color value) { }
        public void SetFloat(string property, float value) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Nothing is played, so isPlaying stays true until Stop even after a non-looping clip
        /// would have ended in Unity; with no clip it is false.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public class Renderer : Behaviour
    {
        public Material material;
        public int sortingLayerID, sortingOrder;
        internal virtual Vector3 LocalSize => Vector3.zero;
        /// <summary>The world box of what it draws: its size scaled by the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = LocalSize, scale = transform.lossyScale;
                // The box ignores rotation and is flat in z, whereas Unity's renderer bounds
                // enclose the rotated geometry.
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x * scale.x), Math.Abs(s.y * scale.y), 0f));
            }
        }
        [field: System.NonSerialized] public bool isVisible { get; internal set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        internal override Vector3 LocalSize => sprite ? sprite.bounds.size : Vector3.zero;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public float widthMultiplier = 1f;
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class ParticleSystem : Component
    {
        public struct EmitParams { public Vector3 velocity { get; set; } }
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }
        public struct Burst { public short maxCount { get; set; } }
        public struct MainModule
        {
            public float duration { get; set; }
            public int maxParticles { get; set; }
            public float startLifetimeMultiplier { get; set; }
        }
        public struct ShapeModule
        {
            public Vector3 position { get; set; }
            public Vector3 scale { get; set; }
        }
        public struct EmissionModule
        {
            internal ParticleSystem system;
            public Burst GetBurst(int index) => system.burst;
            public void SetBurst(int index, Burst burst) => system.burst = burst;
        }

        Burst burst = new Burst { maxCount = 10 };
        /// <summary>
        /// This is a plain struct field. Changing a copy taken with var m = main writes nothing
        /// back, unlike Unity's module, which writes through to the system.
        /// </summary>
        public MainModule main = new MainModule { duration = 1f, maxParticles = 100, startLifetimeMultiplier = 1f };
        public ShapeModule shape;
        public EmissionModule emission => new EmissionModule { system = this };
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() { }
        public void Emit(int count) { }
        public void Emit(EmitParams emitParams, int count) { }
        /// <summary>
        /// This always reports no particles, and Emit adds none, whereas Unity returns the count of
        /// live particles.
        /// </summary>
        public int GetParticles(Particle[] particles) => 0;
        public void SetParticles(Particle[] particles, int size) { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in PlayerLoop.Objects())
                    if (go.CompareTag("MainCamera"))
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.isActiveAndEnabled) return c;
                    }
                return null;
            }
        }

        internal float aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float h = orthographicSize * 2f, w = h * aspect;
            return new Vector3((d.x / w + 0.5f) * Screen.width, (d.y / h + 0.5f) * Screen.height, d.z);
        }
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;
        /// <summary>
        /// The normal is kept as given, while Unity's constructor normalises it.
        /// </summary>
        public Plane(Vector3 normal, Vector3 point)
        {
            this.normal = normal;
            distance = -(normal.x * point.x + normal.y * point.y + normal.z * point.z);
        }
        internal float Distance(Vector3 p) => normal.x * p.x + normal.y * p.y + normal.z * p.z + distance;
    }

    public static class GeometryUtility
    {
        /// <summary>The orthographic camera's view box: left, right, bottom, top, near and far planes facing inwards.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 c = camera.transform.position;
            float hh = camera.orthographicSize, hw = hh * camera.aspect;
            return new[]
            {
                new Plane(new Vector3(1f, 0f, 0f), c + new Vector3(-hw, 0f, 0f)),
                new Plane(new Vector3(-1f, 0f, 0f), c + new Vector3(hw, 0f, 0f)),
                new Plane(new Vector3(0f, 1f, 0f), c + new Vector3(0f, -hh, 0f)),
                new Plane(new Vector3(0f, -1f, 0f), c + new Vector3(0f, hh, 0f)),
                new Plane(new Vector3(0f, 0f, 1f), c + new Vector3(0f, 0f, 0.3f)),
                new Plane(new Vector3(0f, 0f, -1f), c + new Vector3(0f, 0f, 1000f)),
            };
        }

        /// <summary>True when the box is at least partly on the inner side of every plane.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                Vector3 e = bounds.extents;
                float r = e.x * Math.Abs(p.normal.x) + e.y * Math.Abs(p.normal.y) + e.z * Math.Abs(p.normal.z);
                if (p.Distance(bounds.center) + r < 0f) return false;
            }
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

}
