using UnityEngine;

/// <summary>
/// While enabled, moves the camera after its target (a sniper shot), keeping offset behind it.
/// </summary>
public class CamFollow : MonoBehaviour
{
	public Transform target;
	public bool m_followPosition;
	public Vector3 offset = new Vector3(0.0f, 0.0f, 1.0f);
	public float followSpeed = 10.0f;

	private void LateUpdate()
	{
		if (target == null || !m_followPosition)
		{
			return;
		}

		transform.position = Vector3.Lerp(transform.position, target.position + offset, Time.deltaTime * followSpeed);
	}
}
