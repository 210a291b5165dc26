using UnityEngine;

/// <summary>
/// Camera settings kept on the CameraTarget object; CameraController copies them to the main camera.
/// </summary>
public class CameraInit : MonoBehaviour
{
	public float fieldOfView = 60.0f;
	public float nearClip = 0.3f;
	public float farClip = 1000.0f;
}
