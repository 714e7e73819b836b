// Stand-in for UnityEngine.Input, KeyCode, Touch and TouchPhase (Unity engine): one finger/mouse and keys, fed by the console player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // One pointer that is both touch 0 and mouse button 0 (as on a phone, where touches also drive
    // the mouse calls), plus keys.
    //
    // Feeding (by the console player, between frames): each Simulate* call is one input event.
    // An event is seen by exactly one frame's Update: the next frame that has no event yet.
    // Further events wait in a queue and are applied one a frame, in order, by EndFrame. So
    // "SimulatePointerDown(p); SimulatePointerUp(p);" gives a Down frame followed by an Up frame.
    public static class Input
    {
        static readonly Queue<Action> queue = new Queue<Action>();
        static bool frameHasEvent;

        static Vector2 pointerPosition;
        static bool pointerHeld;
        static bool pointerDown;
        static bool pointerUp;
        static bool touchActive;
        static TouchPhase touchPhase;
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

        // ---- read by the game ----

        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }

        public static bool GetMouseButton(int button) { return button == 0 && pointerHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && pointerDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && pointerUp; }

        public static Vector3 mousePosition { get { return new Vector3(pointerPosition.x, pointerPosition.y, 0f); } }

        public static int touchCount { get { return touchActive ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !touchActive) throw new ArgumentException("Index out of bounds.");
            Touch t = new Touch();
            t.position = pointerPosition;
            t.phase = touchPhase;
            return t;
        }

        // ---- fed by the console player ----

        // Finger/mouse button 0 goes down at a screen position: that frame sees
        // GetMouseButtonDown(0), GetMouseButton(0), touchCount 1 and phase Began.
        public static void SimulatePointerDown(Vector2 position)
        {
            Feed(() =>
            {
                pointerPosition = position;
                pointerHeld = true;
                pointerDown = true;
                touchActive = true;
                touchPhase = TouchPhase.Began;
            });
        }

        // The pointer moves to a screen position: while held, that frame sees phase Moved and
        // GetMouseButton(0); frames without a move see phase Stationary.
        public static void SimulatePointerMove(Vector2 position)
        {
            Feed(() =>
            {
                pointerPosition = position;
                if (touchActive) touchPhase = TouchPhase.Moved;
            });
        }

        // Finger/mouse button 0 is lifted at a screen position: that frame sees
        // GetMouseButtonUp(0), touchCount 1 and phase Ended; later frames have no touch.
        // The raycast hits set by EventSystem.SetRaycastHits are cleared after that frame.
        public static void SimulatePointerUp(Vector2 position)
        {
            Feed(() =>
            {
                pointerPosition = position;
                pointerHeld = false;
                pointerUp = true;
                if (touchActive) touchPhase = TouchPhase.Ended;
            });
        }

        // The key is held during exactly one frame (GetKey true in that frame only).
        public static void SimulateKeyPress(KeyCode key)
        {
            Feed(() => keysHeld.Add(key));
        }

        // Events fed but not yet seen by a frame (the one waiting for the next frame and the queue).
        public static int UnprocessedEvents { get { return queue.Count + (frameHasEvent ? 1 : 0); } }

        static void Feed(Action apply)
        {
            if (!frameHasEvent)
            {
                apply();
                frameHasEvent = true;
            }
            else
            {
                queue.Enqueue(apply);
            }
        }

        internal static void Reset()
        {
            queue.Clear();
            frameHasEvent = pointerHeld = pointerDown = pointerUp = touchActive = false;
            keysHeld.Clear();
            EventSystems.EventSystem.ClearRaycastHits();
        }

        // Called by the frame loop after each frame's Update: ends the one-frame states and
        // applies the next queued event for the next frame.
        internal static void EndFrame()
        {
            if (pointerUp)
            {
                EventSystems.EventSystem.ClearRaycastHits();
                touchActive = false;
            }
            pointerDown = false;
            pointerUp = false;
            if (touchActive && (touchPhase == TouchPhase.Began || touchPhase == TouchPhase.Moved))
                touchPhase = TouchPhase.Stationary;
            keysHeld.Clear();
            frameHasEvent = false;
            if (queue.Count > 0)
            {
                queue.Dequeue()();
                frameHasEvent = true;
            }
        }
    }
}
