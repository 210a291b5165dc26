using UnityEngine;

/// <summary>
/// Holds a joint that pulls its connected body toward this object; DragToWorldPosition moves the
/// object toward a point at a speed set by time (100 is the normal speed).
/// </summary>
public class JointObject : MonoBehaviour
{
	public Joint jointDrag;
	public float time = 100.0f;
	
	public Rigidbody ConnectedBody
	{
		get { return jointDrag.connectedBody; }
		set { jointDrag.connectedBody = value; }
	}
	
	public void DragToWorldPosition(Vector3 position)
	{
		// At time 100 a third of the distance is covered in each 1/30 s frame.
		transform.position = Vector3.Lerp(transform.position, position, Mathf.Clamp01(time * 0.1f * Time.deltaTime));
	}
}
