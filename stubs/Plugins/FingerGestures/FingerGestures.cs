// Stand-in for the FingerGestures plug-in: finger phases, the finger record and the base of the detector components.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures
{
    public enum FingerPhase
    {
        Begin,
        Moving,
        Stationary,
        Ended
    }

    public class Finger
    {
        public int Index { get; internal set; }
        public FingerPhase Phase { get; internal set; }
        public Vector2 Position { get; internal set; }
        public Vector2 StartPosition { get; internal set; }
        public Vector2 DeltaPosition { get; internal set; }
        public float StarTime { get; internal set; }
    }
}

// Each component follows the touches itself, every Update, and sends its events as EventMessageName
// (its default message when empty) to EventMessageTarget (its own object when null). Deactivating the
// object forgets the fingers it was following.
public abstract class FingerGesturesComponent : MonoBehaviour
{
    public string EventMessageName;
    public GameObject EventMessageTarget;

    private List<FingerGestures.Finger> m_fingers = new List<FingerGestures.Finger>();

    protected abstract string DefaultMessageName { get; }

    protected abstract void OnFingersUpdated(List<FingerGestures.Finger> down, List<FingerGestures.Finger> lifted);

    protected void Send(object evt)
    {
        GameObject target = EventMessageTarget != null ? EventMessageTarget : gameObject;
        string message = string.IsNullOrEmpty(EventMessageName) ? DefaultMessageName : EventMessageName;
        target.SendMessage(message, evt, SendMessageOptions.DontRequireReceiver);
    }

    private void OnDisable()
    {
        m_fingers.Clear();
    }

    private void Update()
    {
        List<FingerGestures.Finger> lifted = new List<FingerGestures.Finger>();
        List<FingerGestures.Finger> down = new List<FingerGestures.Finger>();
        foreach (Touch touch in Input.touches)
        {
            bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            FingerGestures.Finger finger = m_fingers.Find(f => f.Index == touch.fingerId);
            if (finger == null)
            {
                // A touch first seen after its start (the object was inactive) is followed from here on.
                if (ended)
                    continue;
                finger = new FingerGestures.Finger();
                finger.Index = touch.fingerId;
                finger.Phase = touch.phase == TouchPhase.Began ? FingerGestures.FingerPhase.Begin : FingerGestures.FingerPhase.Stationary;
                finger.Position = touch.position;
                finger.StartPosition = touch.position;
                finger.StarTime = Time.time;
                m_fingers.Add(finger);
                down.Add(finger);
                continue;
            }
            finger.DeltaPosition = touch.position - finger.Position;
            finger.Position = touch.position;
            if (ended)
            {
                finger.Phase = FingerGestures.FingerPhase.Ended;
                lifted.Add(finger);
                continue;
            }
            finger.Phase = finger.DeltaPosition.sqrMagnitude > 0f ? FingerGestures.FingerPhase.Moving : FingerGestures.FingerPhase.Stationary;
            down.Add(finger);
        }
        // A touch that is gone without an end phase counts as lifted where it was last seen.
        foreach (FingerGestures.Finger finger in m_fingers)
        {
            if (!down.Contains(finger) && !lifted.Contains(finger))
            {
                finger.Phase = FingerGestures.FingerPhase.Ended;
                finger.DeltaPosition = Vector2.zero;
                lifted.Add(finger);
            }
        }
        m_fingers.RemoveAll(f => lifted.Contains(f));
        OnFingersUpdated(down, lifted);
    }
}
