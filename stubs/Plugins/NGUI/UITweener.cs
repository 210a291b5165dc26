// Stand-in for the NGUI plug-in: tweens (UITweener base, TweenPosition, TweenColor) played forward or back over real (or scaled) time.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;
    // As in NGUI, tweens run on real time by default, so they still play while the game is paused.
    public bool ignoreTimeScale = true;

    // 0 at from, 1 at to; idle (direction 0) until Play.
    private float m_factor;
    private float m_direction;

    public void Play(bool forward)
    {
        m_direction = forward ? 1f : -1f;
        enabled = true;
    }

    protected abstract void Sample(float factor);

    private void Update()
    {
        if (m_direction == 0f)
            return;
        m_factor += duration > 0f ? m_direction * (ignoreTimeScale ? Engine.FrameTime : Time.deltaTime) / duration : m_direction;
        bool isFinished = m_direction > 0f ? m_factor >= 1f : m_factor <= 0f;
        if (isFinished)
            m_factor = m_direction > 0f ? 1f : 0f;
        Sample(m_factor);
        if (isFinished)
        {
            m_direction = 0f;
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void Sample(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.color = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor,
                from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
    }
}
