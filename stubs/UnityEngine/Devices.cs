// Stand-in for Unity's engine (UnityEngine): Input, Screen, Camera and Canvas placement, colliders and
// Physics2D, and the renderers and sound sources (drawn and played nowhere; sounds go to the log).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>A phone: touches, with the mouse simulated from the first finger; the host or a test feeds them.</summary>
    public static class Input
    {
        private static Touch[] current = new Touch[0];
        private static Vector2[] down, moved;
        private static bool up;
        private static Vector3 mouse;
        internal static float scroll;

        internal static void Down(Vector2[] points) { down = points; }
        internal static void Move(Vector2[] points) { moved = points; }
        internal static void Up() { up = true; }
        internal static void Clear() { current = new Touch[0]; down = moved = null; up = false; scroll = 0; }

        internal static void BeginFrame()
        {
            if (down != null)
            {
                current = down.Select((p, i) => new Touch { fingerId = i, position = p, phase = TouchPhase.Began }).ToArray();
                down = null;
            }
            else if (up)
            {
                current = current.Select(t => { t.phase = TouchPhase.Ended; t.deltaPosition = Vector2.zero; return t; }).ToArray();
                up = false;
            }
            else if (moved != null)
            {
                current = current.Select((t, i) =>
                {
                    Vector2 p = i < moved.Length ? moved[i] : t.position;
                    t.deltaPosition = p - t.position;
                    t.position = p;
                    t.phase = t.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                    return t;
                }).ToArray();
                moved = null;
            }
            else
                current = current.Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
            if (current.Length > 0) mouse = current[0].position;
        }

        internal static void EndFrame()
        {
            if (current.Any(t => t.phase == TouchPhase.Ended)) current = new Touch[0];
        }

        public static int touchCount => current.Length;
        public static Touch[] touches => current.ToArray();
        public static Touch GetTouch(int index) => current[index];
        public static bool GetMouseButton(int button) => button == 0 && current.Length > 0 && current[0].phase != TouchPhase.Ended;
        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Any axis other than the scroll wheel reads 0 here, whereas Unity reads the axes set up
        /// in its Input Manager and throws for a name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;
    }

    /// <summary>A portrait phone screen.</summary>
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920, where Unity reports the real screen or window size; safeArea
        /// below is likewise the whole screen rather than the device's safe area.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;

        /// <summary>The enabled, active camera tagged MainCamera.</summary>
        public static Camera main => Engine.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        private float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        /// <summary>
        /// Every camera is treated as orthographic and unrotated here, since the orthographic flag
        /// and the camera's rotation are ignored, whereas Unity uses a perspective projection for a
        /// perspective camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
        }

        internal float ScaleForCanvas => UnitsPerPixel;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>A canvas drawn on the screen keeps its place there: its transform follows its camera, one unit a pixel.</summary>
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public float planeDistance = 10;

        internal static void PlaceAll()
        {
            foreach (GameObject g in Engine.roots.ToList())
            {
                Canvas canvas = g.GetComponent<Canvas>();
                // Overlay canvases are also placed in front of the main camera at world scale
                // here, whereas Unity keeps an overlay canvas in screen pixels and not in front of
                // any camera.
                if (canvas == null || canvas.renderMode == RenderMode.WorldSpace || !g.activeInHierarchy) continue;
                Camera cam = canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
                if (cam == null) continue;
                Vector3 c = cam.transform.position;
                g.transform.position = new Vector3(c.x, c.y, c.z + canvas.planeDistance);
                float s = cam.ScaleForCanvas;
                g.transform.localScale = new Vector3(s, s, s);
                if (g.transform is RectTransform rt) rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal Vector3 Centre
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(Centre, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float d = 2 * radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                return new Bounds(Centre, new Vector3(d, d, 0));
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>With a zero direction: the active collider under the point (the nearest to the camera where several are).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            Canvas.PlaceAll();
            // Direction and distance are ignored and only colliders whose bounding box contains
            // the origin are hit, so a circle counts anywhere in its square, whereas Unity casts
            // along the direction up to the distance and tests each collider's true shape.
            Collider2D hit = Engine.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled)
                .Where(c => { Bounds b = c.bounds; Vector3 p = new Vector3(origin.x, origin.y, b.center.z); return b.Contains(p); })
                .OrderBy(c => c.bounds.center.z).FirstOrDefault();
            return new RaycastHit2D { collider = hit, point = origin };
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public sealed class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public sealed class ParticleSystem : Component { }

    /// <summary>There is no speaker: what would be heard is written to the log.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void PlayOneShot(AudioClip clip) => Engine.Write("[sound] " + (clip == null ? "(none)" : clip.name) + (pitch == 1 ? "" : " at pitch " + pitch.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
        public void Play()
        {
            isPlaying = clip != null;
            Engine.Write("[music] " + (clip == null ? "(none)" : clip.name) + (loop ? " (looping)" : ""));
        }
        public void Stop()
        {
            if (isPlaying) Engine.Write("[music] stopped");
            isPlaying = false;
        }
    }
}
