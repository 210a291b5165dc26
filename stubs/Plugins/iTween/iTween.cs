// Stand-in for the iTween plug-in: MoveTo, RotateTo and ValueTo tweens (linear), Stop, Hash and the running tween list.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A tween is an iTween component on the tweened object. The arguments are read when the tween is
// launched; the start pose is taken when it starts moving (after "delay").
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear
    }

    public static List<iTween> tweens = new List<iTween>();

    public string method;
    public float time = 1f;
    public float speed;
    public float delay;
    public bool isLocal;
    public Vector3 toVector;
    public float fromValue;
    public float toValue;
    public string onUpdate;
    public GameObject onUpdateTarget;
    public string onComplete;
    public GameObject onCompleteTarget;
    public object onCompleteParams;

    private bool m_started;
    private bool m_done;
    private float m_elapsed;
    private Vector3 m_fromVector;

    /// <summary>
    /// An odd last argument is dropped silently here; iTween logs an error and returns null
    /// instead.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    /// <summary>
    /// Only a Vector3 under "position" is read; a Transform there, or iTween's separate "x", "y",
    /// "z" keys without "position", make the cast throw.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move").toVector = (Vector3)args["position"];
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate").toVector = (Vector3)args["rotation"];
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, "value");
        tween.fromValue = Convert.ToSingle(args["from"]);
        tween.toValue = Convert.ToSingle(args["to"]);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in tweens.ToArray())
        {
            if (tween.gameObject == target)
                tween.End();
        }
    }

    /// <summary>
    /// Other keys, such as "easetype", "looptype" or "ignoretimescale", are ignored.
    /// </summary>
    private static iTween Launch(GameObject target, Hashtable args, string method)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.method = method;
        if (args.Contains("time"))
            tween.time = Convert.ToSingle(args["time"]);
        if (args.Contains("speed"))
            tween.speed = Convert.ToSingle(args["speed"]);
        if (args.Contains("delay"))
            tween.delay = Convert.ToSingle(args["delay"]);
        if (args.Contains("islocal"))
            tween.isLocal = (bool)args["islocal"];
        tween.onUpdate = args["onupdate"] as string;
        tween.onUpdateTarget = args.Contains("onupdatetarget") ? (GameObject)args["onupdatetarget"] : target;
        tween.onComplete = args["oncomplete"] as string;
        tween.onCompleteTarget = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
        tween.onCompleteParams = args["oncompleteparams"];
        tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        if (m_done)
            return;
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            return;
        }
        if (!m_started)
        {
            m_started = true;
            if (method == "move")
                m_fromVector = isLocal ? transform.localPosition : transform.position;
            else if (method == "rotate")
                m_fromVector = isLocal ? transform.localEulerAngles : transform.eulerAngles;
            if (speed > 0f && method == "move")
                time = Vector3.Distance(m_fromVector, toVector) / speed;
        }
        m_elapsed += Time.deltaTime;
        // Progress is always linear here; iTween shapes it with the ease type, which is not linear
        // by default.
        float t = time > 0f ? Mathf.Clamp01(m_elapsed / time) : 1f;
        Apply(t);
        if (t >= 1f)
        {
            End();
            if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget != null)
            {
                if (onCompleteParams != null)
                    onCompleteTarget.SendMessage(onComplete, onCompleteParams, SendMessageOptions.DontRequireReceiver);
                else
                    onCompleteTarget.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private void Apply(float t)
    {
        if (method == "move")
        {
            Vector3 position = Vector3.Lerp(m_fromVector, toVector, t);
            if (isLocal)
                transform.localPosition = position;
            else
                transform.position = position;
        }
        else if (method == "rotate")
        {
            Vector3 angles = new Vector3(LerpAngle(m_fromVector.x, toVector.x, t), LerpAngle(m_fromVector.y, toVector.y, t), LerpAngle(m_fromVector.z, toVector.z, t));
            if (isLocal)
                transform.localEulerAngles = angles;
            else
                transform.eulerAngles = angles;
        }
        else
        {
            float value = fromValue + (toValue - fromValue) * t;
            if (!string.IsNullOrEmpty(onUpdate) && onUpdateTarget != null)
                onUpdateTarget.SendMessage(onUpdate, value, SendMessageOptions.DontRequireReceiver);
        }
    }

    // The shorter way round, e.g. from 350 to 10 goes through 0.
    private static float LerpAngle(float from, float to, float t)
    {
        float delta = ((to - from) % 360f + 540f) % 360f - 180f;
        return from + delta * t;
    }

    private void End()
    {
        m_done = true;
        tweens.Remove(this);
        Destroy(this);
    }

    private void OnDestroy()
    {
        tweens.Remove(this);
    }
}
