// Stand-in for the Fingers gestures asset-store package: the recognisers the game creates, driven from Input
// each frame by FingersScript, with the game's own GestureRecognizerState values.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DigitalRubyShared
{
    public abstract class GestureRecognizer
    {
        public GestureRecognizerState State { get; private set; } = GestureRecognizerState.Possible;
        public event GestureRecognizerStateUpdatedDelegate StateUpdated;
        /// <summary>The touch's screen point.</summary>
        public float FocusX { get; protected set; }
        public float FocusY { get; protected set; }
        /// <summary>Movement since the last frame.</summary>
        public float DeltaX { get; protected set; }
        public float DeltaY { get; protected set; }
        /// <summary>Movement since the gesture's start.</summary>
        public float DistanceX { get; protected set; }
        public float DistanceY { get; protected set; }

        /// <summary>
        /// A fixed pixel distance on every screen, while the Fingers package sets its movement
        /// thresholds in units scaled by the screen's density.
        /// </summary>
        protected const float TapMovementPixels = 30;

        protected void SetState(GestureRecognizerState state)
        {
            State = state;
            StateUpdated?.Invoke(this);
            if (state == GestureRecognizerState.Ended || state == GestureRecognizerState.Failed) State = GestureRecognizerState.Possible;
        }

        protected void Focus(Vector2 p)
        {
            DeltaX = p.x - FocusX;
            DeltaY = p.y - FocusY;
            FocusX = p.x;
            FocusY = p.y;
        }

        internal abstract void Process(Touch[] touches);

        internal void Forget() { State = GestureRecognizerState.Possible; }
    }

    /// <summary>A short press and release in place.</summary>
    public class TapGestureRecognizer : GestureRecognizer
    {
        public float ThresholdSeconds = 0.35f;
        private float start = -1;
        private Vector2 startPoint;

        internal override void Process(Touch[] touches)
        {
            if (touches.Length != 1) { start = -1; return; }
            Touch t = touches[0];
            if (t.phase == TouchPhase.Began) { start = Time.time; startPoint = t.position; return; }
            if (start < 0 || t.phase != TouchPhase.Ended) return;
            bool inPlace = (t.position - startPoint).magnitude <= TapMovementPixels && Time.time - start <= ThresholdSeconds;
            start = -1;
            if (!inPlace) return;
            FocusX = t.position.x;
            FocusY = t.position.y;
            SetState(GestureRecognizerState.Ended);
        }
    }

    /// <summary>A press held in place for MinimumDurationSeconds, then followed while it moves until it lifts.</summary>
    public class LongPressGestureRecognizer : GestureRecognizer
    {
        public float MinimumDurationSeconds = 0.6f;
        private float start = -1;
        private Vector2 startPoint;

        internal override void Process(Touch[] touches)
        {
            if (touches.Length != 1)
            {
                if (State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing) SetState(GestureRecognizerState.Ended);
                start = -1;
                return;
            }
            Touch t = touches[0];
            if (t.phase == TouchPhase.Began) { start = Time.time; startPoint = t.position; return; }
            if (start < 0) return;
            bool running = State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing;
            if (!running)
            {
                if ((t.position - startPoint).magnitude > TapMovementPixels) { start = -1; return; }
                if (Time.time - start < MinimumDurationSeconds) return;
                FocusX = startPoint.x;
                FocusY = startPoint.y;
                Focus(t.position);
                DistanceX = DistanceY = 0;
                SetState(GestureRecognizerState.Began);
                if (t.phase != TouchPhase.Ended) return;
            }
            Focus(t.position);
            DistanceX = t.position.x - startPoint.x;
            DistanceY = t.position.y - startPoint.y;
            if (t.phase == TouchPhase.Ended) { start = -1; SetState(GestureRecognizerState.Ended); }
            else if (t.phase == TouchPhase.Moved) SetState(GestureRecognizerState.Executing);
        }
    }

    /// <summary>Two touches moving apart or together.</summary>
    public class ScaleGestureRecognizer : GestureRecognizer
    {
        public float ScaleMultiplier { get; private set; } = 1;
        private float lastDistance;

        internal override void Process(Touch[] touches)
        {
            if (touches.Length != 2 || touches.Any(t => t.phase == TouchPhase.Ended))
            {
                if (State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing) SetState(GestureRecognizerState.Ended);
                lastDistance = 0;
                return;
            }
            float distance = (touches[0].position - touches[1].position).magnitude;
            Focus((touches[0].position + touches[1].position) / 2);
            if (lastDistance <= 0) { lastDistance = distance; return; }
            ScaleMultiplier = distance / lastDistance;
            lastDistance = distance;
            if (ScaleMultiplier == 1) return;
            if (State == GestureRecognizerState.Possible) SetState(GestureRecognizerState.Began);
            SetState(GestureRecognizerState.Executing);
        }
    }

    /// <summary>Reads Input every frame and drives the gestures added to it.</summary>
    public class FingersScript : MonoBehaviour
    {
        public static FingersScript Instance;
        private readonly List<GestureRecognizer> gestures = new List<GestureRecognizer>();
        private bool ignoreUntilLifted;

        private void Awake()
        {
            Instance = this;
        }

        public bool AddGesture(GestureRecognizer gesture)
        {
            if (gesture == null || gestures.Contains(gesture)) return false;
            gestures.Add(gesture);
            return true;
        }

        public void RemoveGesture(GestureRecognizer gesture) => gestures.Remove(gesture);

        /// <summary>Every gesture goes back to its start; the touch in progress is ignored until it lifts.</summary>
        public static void Reset()
        {
            if (Instance == null) return;
            foreach (GestureRecognizer g in Instance.gestures) g.Forget();
            Instance.ignoreUntilLifted = Input.touchCount > 0;
        }

        private void Update()
        {
            Touch[] touches = Input.touches;
            if (ignoreUntilLifted)
            {
                ignoreUntilLifted = touches.Length > 0;
                return;
            }
            // Only touches are read here, whereas the Fingers package also turns mouse input into
            // gestures.
            foreach (GestureRecognizer g in gestures.ToList())
                if (gestures.Contains(g)) g.Process(touches);
        }
    }
}
