// Stand-in for FingerGestures (the Unity touch-gesture plugin): the gestures that the player's tap, drag and
// pinch commands make are delivered to the listeners of OnGestureEvent and OnFingerEvent.
using System;
using UnityEngine;

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public class Gesture
{
    public Vector2 Position { get; set; }
    public Vector2 StartPosition { get; set; }
}

public class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; set; }
}

public class TapGesture : Gesture { }

public class DragGesture : ContinuousGesture
{
    public Vector2 DeltaMove { get; set; }
}

public class PinchGesture : ContinuousGesture
{
    public float Delta { get; set; }
}

public class FingerEvent
{
    public Vector2 Position { get; set; }
}

public class FingerDownEvent : FingerEvent { }

public static class FingerGestures
{
    public static event Action<Gesture> OnGestureEvent;
    public static event Action<FingerEvent> OnFingerEvent;

    public static void FireEvent(Gesture gesture) => OnGestureEvent?.Invoke(gesture);
    public static void FireEvent(FingerEvent fingerEvent) => OnFingerEvent?.Invoke(fingerEvent);
}
