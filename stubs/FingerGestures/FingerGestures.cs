// Stand-in for FingerGestures, the asset-store touch-gesture package: a small replacement written
// from its callers in src/ (FridgeFreezerInput and the gesture receivers).

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the state of the fingers on the screen. The host feeds touches in with FingerDown,
/// FingerMove and FingerUp (screen pixels, y up); they are queued and, in the next frame, the
/// first recognizer or detector to update hands each one, in order, to every enabled recognizer
/// and detector, which raise their gestures and events.
/// </summary>
public class FingerGestures : MonoBehaviour
{
    public enum SwipeDirection
    {
        Right,
        Left,
        Up,
        Down
    }

    /// <summary>
    /// One finger: its index as the host numbers it, and where and when it went down.
    /// </summary>
    public class Finger
    {
        public int Index { get; private set; }

        internal bool IsDown;
        internal Vector2 Position;
        internal Vector2 StartPosition;
        internal float StartTime;

        internal Finger(int index)
        {
            Index = index;
        }
    }

    /// <summary>
    /// The fingers taking part in a gesture, in index order.
    /// </summary>
    public class FingerList : List<Finger>
    {
        internal Vector2 AveragePosition()
        {
            Vector2 sum = Vector2.zero;
            foreach (Finger f in this) sum = sum + f.Position;
            return sum * (1f / Count);
        }

        internal Vector2 AverageStartPosition()
        {
            Vector2 sum = Vector2.zero;
            foreach (Finger f in this) sum = sum + f.StartPosition;
            return sum * (1f / Count);
        }
    }

    private enum TouchKind { Down, Move, Up }

    private struct Touch
    {
        public TouchKind Kind;
        public int Index;
        public Vector2 Position;
        public float Time;
    }

    private static readonly List<Finger> sFingers = new List<Finger>();
    private static readonly List<Touch> sQueue = new List<Touch>();
    private static int sProcessedFrame = -1;
    private static readonly List<GestureRecognizer> sRecognizers = new List<GestureRecognizer>();
    private static readonly List<FingerEventDetector> sDetectors = new List<FingerEventDetector>();

    public static void FingerDown(int index, Vector2 screenPosition)
    {
        Enqueue(TouchKind.Down, index, screenPosition);
    }

    public static void FingerMove(int index, Vector2 screenPosition)
    {
        Enqueue(TouchKind.Move, index, screenPosition);
    }

    public static void FingerUp(int index, Vector2 screenPosition)
    {
        Enqueue(TouchKind.Up, index, screenPosition);
    }

    private static void Enqueue(TouchKind kind, int index, Vector2 position)
    {
        Touch t = new Touch();
        t.Kind = kind;
        t.Index = index;
        t.Position = position;
        t.Time = UnityEngine.Time.realtimeSinceStartup;
        sQueue.Add(t);
    }

    internal static void Register(GestureRecognizer recognizer) { sRecognizers.Add(recognizer); }
    internal static void Unregister(GestureRecognizer recognizer) { sRecognizers.Remove(recognizer); }
    internal static void Register(FingerEventDetector detector) { sDetectors.Add(detector); }
    internal static void Unregister(FingerEventDetector detector) { sDetectors.Remove(detector); }

    /// <summary>
    /// The fingers now down, in index order.
    /// </summary>
    internal static FingerList DownFingers()
    {
        FingerList list = new FingerList();
        foreach (Finger f in sFingers)
        {
            if (f.IsDown) list.Add(f);
        }
        list.Sort((a, b) => a.Index.CompareTo(b.Index));
        return list;
    }

    /// <summary>
    /// Once a frame: applies the queued touches in order and hands each to the recognizers and
    /// detectors. On a finger up the swipes and taps come first, then the finger-up events, then
    /// the end of drags and pinches.
    /// </summary>
    internal static void ProcessInput()
    {
        if (UnityEngine.Time.frameCount == sProcessedFrame) return;
        sProcessedFrame = UnityEngine.Time.frameCount;
        if (sQueue.Count == 0) return;

        Touch[] touches = sQueue.ToArray();
        sQueue.Clear();
        // Objects destroyed without OnDisable (the engine's reset between games) no longer listen.
        sRecognizers.RemoveAll(r => r == null);
        sDetectors.RemoveAll(d => d == null);
        foreach (Touch t in touches)
        {
            Finger finger = GetFinger(t.Index);
            GestureRecognizer[] recognizers = sRecognizers.ToArray();
            FingerEventDetector[] detectors = sDetectors.ToArray();
            switch (t.Kind)
            {
                case TouchKind.Down:
                    finger.IsDown = true;
                    finger.Position = t.Position;
                    finger.StartPosition = t.Position;
                    finger.StartTime = t.Time;
                    foreach (FingerEventDetector d in detectors) d.FingerWentDown(finger);
                    foreach (GestureRecognizer r in recognizers) r.FingerWentDown(finger, t.Time);
                    break;
                case TouchKind.Move:
                    if (!finger.IsDown) break;
                    finger.Position = t.Position;
                    foreach (GestureRecognizer r in recognizers) r.FingerMoved(finger, t.Time);
                    break;
                case TouchKind.Up:
                    if (!finger.IsDown) break;
                    finger.IsDown = false;
                    finger.Position = t.Position;
                    foreach (GestureRecognizer r in recognizers)
                    {
                        if (!r.Continuous) r.FingerWentUp(finger, t.Time);
                    }
                    foreach (FingerEventDetector d in detectors) d.FingerWentUp(finger, t.Time);
                    foreach (GestureRecognizer r in recognizers)
                    {
                        if (r.Continuous) r.FingerWentUp(finger, t.Time);
                    }
                    break;
            }
        }
    }

    private static Finger GetFinger(int index)
    {
        foreach (Finger f in sFingers)
        {
            if (f.Index == index) return f;
        }
        Finger added = new Finger(index);
        sFingers.Add(added);
        return added;
    }
}
