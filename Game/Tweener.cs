/*
 * Returns a physics object to a recorded pose with iTween. Calculate captures a transform's world
 * position and rotation. Play detaches the object from its parent, makes its rigidbody kinematic,
 * starts linear rotate and move tweens to that pose plus offset, and enables Update. Update waits
 * until no tweens remain, then disables itself and raises OnComplete. Stop halts the tweens and
 * restores physics, and RetrieveParent reattaches the parent saved in Awake.
 */
using System.Collections;

using UnityEngine;

public class Tweener : MonoBehaviour
{
    public delegate void delegateOnComplete();

    private Transform m_parent;
		
    [HideInInspector]
	public Vector3 sourcePosition;
	
    [HideInInspector]
    public Quaternion sourceRotation;
	
    [HideInInspector]
    public Vector3 localPosition;

    public float moveSpeed = 1.0f;
	
    public float rotateSpeed = 1.0f;

    public Vector3 offset;

    public delegateOnComplete OnComplete;
	
    private Hashtable m_argRotate = new Hashtable();

    private Hashtable m_argPosition = new Hashtable();
	
    // Use this for initialization
    private void Awake()
    {
        // Update stays off until Play, so an empty tween list at startup does not raise
        // OnComplete.
        enabled = false;

        m_parent = transform.parent;

        // Durations are read only once here, so later changes to rotateSpeed or moveSpeed are
        // ignored. The pose entries are replaced on each Play.
        m_argRotate.Add("time", rotateSpeed);
        m_argRotate.Add("easetype", iTween.EaseType.linear);
        m_argRotate.Add("rotation", sourceRotation.eulerAngles);

        m_argPosition.Add("position", sourcePosition);
        m_argPosition.Add("time", moveSpeed);
        m_argPosition.Add("easetype", iTween.EaseType.linear);
    }
	
    // Update is called once per frame
    private void Update()
    {
        // iTween.tweens holds every running tween in the scene, so completion waits for all of
        // them, not just this object's.
        if (iTween.tweens.Count == 0)
        {
            enabled = false;
            if (OnComplete != null)
            {
                OnComplete();
            }
        }
    }

    public void Calculate(Transform _transform, Transform relativeTransform = null)
    {
        this.sourcePosition = _transform.position;
        this.sourceRotation = _transform.rotation;

        if (relativeTransform != null)
        {
            // Offset from the relative transform, computed only when one is given. Otherwise the
            // previous value is kept.
            this.localPosition = sourcePosition - relativeTransform.position;
        }
    }
	
    public void Play()
    {
        enabled = true;

        rigidbody.isKinematic = true;
        transform.parent = null;

        m_argRotate["rotation"] = sourceRotation.eulerAngles;
        iTween.RotateTo(gameObject, m_argRotate);

        m_argPosition["position"] = sourcePosition + offset;
        iTween.MoveTo(gameObject, m_argPosition);
    }

    public void RetrieveParent()
    {
        transform.parent = m_parent;
    }
	
    public void Stop()
    {
        iTween.Stop(gameObject);

        rigidbody.isKinematic = false;
        enabled = false;
    }
}
