// Stand-in for Unity's engine (UnityEngine): Input fed by host/ and the tests, Screen, and the orthographic Camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public static class Input
    {
        static Touch? s_Touch;
        static bool s_LiftAfterFrame;
        static Action s_OnLift;
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// At most one touch exists, so touchCount is 0 or 1 and multiTouchEnabled changes nothing,
        /// unlike Unity, which reports every finger.
        /// </summary>
        public static int touchCount { get { return s_Touch.HasValue ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            if (index != 0 || !s_Touch.HasValue) throw new ArgumentException("Index out of bounds.");
            return s_Touch.Value;
        }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        /// <summary>Puts the finger down at the screen point, or moves it there; held until Release.</summary>
        public static void SetTouch(Vector2 position)
        {
            Vector2 last = s_Touch.HasValue ? s_Touch.Value.position : position;
            s_Touch = new Touch { position = position, deltaPosition = position - last, phase = s_Touch.HasValue ? TouchPhase.Moved : TouchPhase.Began };
        }
        /// <summary>Touches the point for one frame, then lifts; onLift runs as the finger lifts.</summary>
        public static void Tap(Vector2 position, Action onLift = null) { SetTouch(position); s_LiftAfterFrame = true; s_OnLift = onLift; }
        /// <summary>
        /// Release and the end of a Tap drop the touch at once, so no frame ever shows phase Ended,
        /// which Unity reports as a finger lifts.
        /// </summary>
        public static void Release() { s_Touch = null; }
        /// <summary>Presses a key for one frame.</summary>
        public static void PressKey(KeyCode key) { s_KeysDown.Add(key); }

        internal static void EndFrame()
        {
            s_KeysDown.Clear();
            if (s_LiftAfterFrame)
            {
                Action lift = s_OnLift;
                s_Touch = null; s_LiftAfterFrame = false; s_OnLift = null;
                lift?.Invoke();
            }
            else if (s_Touch.HasValue) { Touch t = s_Touch.Value; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; s_Touch = t; }
        }
        internal static void Clear() { s_Touch = null; s_LiftAfterFrame = false; s_OnLift = null; s_KeysDown.Clear(); }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        static (int, int)? s_Pending;
        /// <summary>As on a device, the new size takes effect from the next frame.</summary>
        public static void SetResolution(int width, int height, bool fullscreen) { s_Pending = (width, height); }
        internal static void ApplyResolution()
        {
            if (s_Pending.HasValue) (width, height) = s_Pending.Value;
            s_Pending = null;
        }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                return Engine.s_Objects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        int PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            // The orthographic field is never read: points are always placed as for an
            // orthographic camera, while Unity projects through the frustum for a perspective one.
            float h = orthographicSize, w = h * PixelWidth / PixelHeight;
            return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * w, (v.y * 2 - 1) * h, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / PixelWidth, p.y / PixelHeight, p.z)); }

        /// <summary>There is no renderer: a render into a target texture leaves it blank.</summary>
        public void Render() { }
    }
}
