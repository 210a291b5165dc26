// Stand-in for the FingerGestures plug-in: the finger events and gestures sent to the game.
using System.Collections.Generic;
using UnityEngine;

public class FingerDownEvent
{
    public FingerGestures.Finger Finger { get; private set; }
    public Vector2 Position { get; private set; }

    public FingerDownEvent(FingerGestures.Finger finger)
    {
        Finger = finger;
        Position = finger.Position;
    }
}

public class FingerUpEvent
{
    public FingerGestures.Finger Finger { get; private set; }
    public Vector2 Position { get; private set; }

    public FingerUpEvent(FingerGestures.Finger finger)
    {
        Finger = finger;
        Position = finger.Position;
    }
}

public class TapGesture
{
    public List<FingerGestures.Finger> Fingers { get; private set; }

    public TapGesture(List<FingerGestures.Finger> fingers)
    {
        Fingers = fingers;
    }
}

public class DragGesture
{
    public List<FingerGestures.Finger> Fingers { get; private set; }
    public Vector2 DeltaMove { get; private set; }

    public DragGesture(List<FingerGestures.Finger> fingers, Vector2 deltaMove)
    {
        Fingers = fingers;
        DeltaMove = deltaMove;
    }
}

public class PinchGesture
{
    public float Delta { get; private set; }

    public PinchGesture(float delta)
    {
        Delta = delta;
    }
}
