// Stand-in for UnityEngine's rendering, audio, camera, input and physics components (not Unity): state only, no output; a camera maps screen and world, a ray finds box colliders.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class Animator : Behaviour
    {
        // Stand-in only: the last trigger set.
        public string trigger { get; private set; }
        public void SetTrigger(string name) => trigger = name;
    }

    public class AudioListener : Behaviour { }
    public class AudioSource : Behaviour
    {
        float playedAt = float.NaN;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying => clip != null && !float.IsNaN(playedAt) && (loop || Time.time - playedAt < clip.length);
        public void Play() => playedAt = Time.time;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, unlike Unity, where these give the size of the
        /// current window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    // Orthographic only, looking along +z without rotation.
    public class Camera : Behaviour
    {
        /// <summary>
        /// Setting orthographic to false changes nothing, and the size stays at 5: the mappings
        /// below always work orthographically with that size, while Unity's camera honours both
        /// settings.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; } = 5f;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        float UnitsPerPixel => orthographicSize * 2 / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Touches and the pointer are set by the host each frame.
    public static class Input
    {
        public static Touch[] touches { get; set; } = new Touch[0];
        public static Vector3 mousePosition { get; set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public static int NameToLayer(string layerName) => System.Array.IndexOf(builtIn, layerName);
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public class Collider : Component
    {
        /// <summary>
        /// Always true and read-only in this stub, whereas Unity lets a collider be disabled.
        /// </summary>
        public bool enabled { get; } = true;
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; }
        public Vector3 size { get; } = Vector3.one;
    }

    public static class Physics
    {
        // The nearest enabled box collider on an active object that the ray enters (boxes axis-aligned, scaled by the object).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled))
            {
                Vector3 half = Vector3.Scale(box.transform.lossyScale, box.size) * 0.5f, c = box.transform.position + Vector3.Scale(box.transform.lossyScale, box.center);
                float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
                float[] lo = { c.x - half.x, c.y - half.y, c.z - half.z }, hi = { c.x + half.x, c.y + half.y, c.z + half.z };
                // near starts at 0, so a ray whose origin lies inside a box hits it at distance 0
                // here; Unity's Raycast does not report colliders that contain the ray's origin.
                float near = 0, far = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Mathf.Abs(d[i]) < 1e-8f) { miss = o[i] < lo[i] || o[i] > hi[i]; continue; }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                    miss = near > far;
                }
                if (!miss && near < best)
                {
                    best = near;
                    hitInfo = new RaycastHit { point = ray.GetPoint(near), distance = near, collider = box };
                }
            }
            return !float.IsPositiveInfinity(best);
        }
    }
}
