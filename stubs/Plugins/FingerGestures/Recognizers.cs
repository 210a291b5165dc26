// Stand-in for the FingerGestures plug-in: the detector and recognizer components of the recognizers object.
using System.Collections.Generic;
using UnityEngine;

// OnFingerDown every frame a finger is down; Phase is Begin in its first frame.
public class FingerDownDetector : FingerGesturesComponent
{
    protected override string DefaultMessageName { get { return "OnFingerDown"; } }

    protected override void OnFingersUpdated(List<FingerGestures.Finger> down, List<FingerGestures.Finger> lifted)
    {
        foreach (FingerGestures.Finger finger in down)
            Send(new FingerDownEvent(finger));
    }
}

// OnFingerUp once when a finger lifts.
public class FingerUpDetector : FingerGesturesComponent
{
    protected override string DefaultMessageName { get { return "OnFingerUp"; } }

    protected override void OnFingersUpdated(List<FingerGestures.Finger> down, List<FingerGestures.Finger> lifted)
    {
        foreach (FingerGestures.Finger finger in lifted)
            Send(new FingerUpEvent(finger));
    }
}

// OnTap for a finger lifted within 0.5 s of touching and within 20 pixels of where it touched.
public class TapRecognizer : FingerGesturesComponent
{
    protected override string DefaultMessageName { get { return "OnTap"; } }

    protected override void OnFingersUpdated(List<FingerGestures.Finger> down, List<FingerGestures.Finger> lifted)
    {
        foreach (FingerGestures.Finger finger in lifted)
        {
            if (Time.time - finger.StarTime < 0.5f && Vector2.Distance(finger.StartPosition, finger.Position) < 20f)
                Send(new TapGesture(new List<FingerGestures.Finger> { finger }));
        }
    }
}

// OnTwoFingersDrag when exactly two fingers are down and both move the same way; DeltaMove is their mean movement.
public class DragRecognizer : FingerGesturesComponent
{
    protected override string DefaultMessageName { get { return "OnTwoFingersDrag"; } }

    protected override void OnFingersUpdated(List<FingerGestures.Finger> down, List<FingerGestures.Finger> lifted)
    {
        if (down.Count != 2 || down[0].Phase != FingerGestures.FingerPhase.Moving || down[1].Phase != FingerGestures.FingerPhase.Moving)
            return;
        if (Vector2.Dot(down[0].DeltaPosition, down[1].DeltaPosition) > 0f)
            Send(new DragGesture(new List<FingerGestures.Finger>(down), (down[0].DeltaPosition + down[1].DeltaPosition) * 0.5f));
    }
}

// OnPinch when exactly two fingers are down and the distance between them changes; Delta is the change (apart > 0).
public class PinchRecognizer : FingerGesturesComponent
{
    protected override string DefaultMessageName { get { return "OnPinch"; } }

    protected override void OnFingersUpdated(List<FingerGestures.Finger> down, List<FingerGestures.Finger> lifted)
    {
        if (down.Count != 2 || down[0].Phase == FingerGestures.FingerPhase.Begin || down[1].Phase == FingerGestures.FingerPhase.Begin)
            return;
        float before = Vector2.Distance(down[0].Position - down[0].DeltaPosition, down[1].Position - down[1].DeltaPosition);
        float delta = Vector2.Distance(down[0].Position, down[1].Position) - before;
        if (delta != 0f)
            Send(new PinchGesture(delta));
    }
}
