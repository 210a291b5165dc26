// Stand-in for the Unity engine: Screen and Camera projections (perspective and orthographic).
namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Fixed at 960 by 640 unless set internally; Unity reports the actual window or device
		/// size.
		/// </summary>
		public static int width { get; internal set; } = 960;
		public static int height { get; internal set; } = 640;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public float depth;

		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		public static Camera main
		{
			get
			{
				foreach (Camera camera in Engine.Active<Camera>())
				{
					if (camera != null && camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		private float HalfHeight(float distance)
		{
			return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Quaternion r = transform.rotation;
			Vector3 d = position - transform.position;
			float z = Vector3.Dot(d, r * Vector3.forward);
			float halfHeight = HalfHeight(z);
			float halfWidth = halfHeight * aspect;
			return new Vector3(0.5f + 0.5f * Vector3.Dot(d, r * Vector3.right) / halfWidth, 0.5f + 0.5f * Vector3.Dot(d, r * Vector3.up) / halfHeight, z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Quaternion r = transform.rotation;
			float halfHeight = HalfHeight(position.z);
			float halfWidth = halfHeight * aspect;
			return transform.position + r * new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
		}

		/// <summary>
		/// Maps over the whole screen; Unity goes through the camera's viewport rect, so a camera
		/// with a partial rect gives other points there.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.rotation * Vector3.forward : origin - transform.position);
		}
	}
}
