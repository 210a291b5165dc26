/*
 * Recognizes taps and slides from the first touch and sends them to registered ISlideListener
 * objects. Update passes Input.touches[0] to TouchProcessing each frame. A Began touch records the
 * start position and time and announces a slide begin; moves then report slides until maxTimeSlide
 * runs out. Ended or canceled touches report a tap if no slide happened, then a slide end.
 */
using System.Collections.Generic;
using UnityEngine;

public class SliderController : MonoBehaviour, ISlideSender
{
    public float maxTimeSlide;
    public float minDistSlide;

    Vector3 m_startSlidePos;
    Vector3 m_currSlidePos;

    bool m_isDown;

    bool[] m_isDownArr = new bool[12];
    bool[] m_isSlidingArr = new bool[12];

    bool m_isSliding;

    float m_startTimeSlide;

    List<ISlideListener> m_listeners = new List<ISlideListener>();

    public void AddListener(ISlideListener listener)
    {
        m_listeners.Add(listener);
    }

    public void RemoveListener(ISlideListener listener)
    {
        m_listeners.Remove(listener);
    }

    public void NotifySlideBegin(Vector3 pos)
    {
        m_listeners.ForEach(p => p.OnSlideBegin(pos));
    }

    public void NotifySlide(Vector3 startPos, Vector3 currPos, SliderTouch touch)
    {
        m_listeners.ForEach(p => p.OnSlide(startPos, currPos, touch));
    }

    public void NotifySlideEnd(Vector3 pos)
    {
        m_listeners.ForEach(p => p.OnSlideEnd(pos));
    }

    public void NotifyTap(Vector3 pos)
    {
        m_listeners.ForEach(p => p.OnTap(pos));
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            TouchProcessing(Input.touches[0]);
        }
    }

    private void TouchProcessing(Touch touch)
    {
        if (touch.phase == TouchPhase.Began)
        {
            m_startSlidePos = touch.position;
            m_startTimeSlide = Time.realtimeSinceStartup;

            m_isDown = true;
            m_isSliding = false;

            NotifySlideBegin(m_startSlidePos);
        }
        else
        {
            if (m_isDown)
            {
                if (touch.phase == TouchPhase.Moved)
                {
                    // Example: with maxTimeSlide 0.5, a move 0.6 s after the touch began ends the
                    // gesture, and later moves are ignored until the next Began.
                    if ((Time.realtimeSinceStartup - m_startTimeSlide) > maxTimeSlide)
                    {
                        m_isDown = false;
                        NotifySlideEnd(touch.position);
                    }
                    else
                    {
                        m_currSlidePos = touch.position;
                        float distSlide = Vector3.Distance(m_startSlidePos, m_currSlidePos);
                        // Each move farther than minDistSlide from the start sends another slide
                        // with a new SliderTouch, so listeners get repeated slide events during
                        // one gesture.
                        if (distSlide > minDistSlide)
                        {
                            SliderTouch t = new SliderTouch();
                            t.idTouch = touch.fingerId;
                            t.beginTime = Time.time;
                            t.beginPos = touch.position;

                            NotifySlide(m_startSlidePos, m_currSlidePos, t);

                            m_isSliding = true;
                        }
                    }
                }
                else if (touch.phase != TouchPhase.Stationary)
                {
                    m_isDown = false;

                    if (!m_isSliding)
                        NotifyTap(Input.mousePosition);

                    NotifySlideEnd(Input.mousePosition);

                    m_isSliding = false;
                }
            }
        }
    }
}
