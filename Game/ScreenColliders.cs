using UnityEngine;

/// <summary>
/// Walls at the screen edges of the main camera: left, right and top, and the ground below. The camera
/// looks along -z, so screen-left is world +x. Each body's position is its inner face.
/// </summary>
public class ScreenColliders : Singleton<ScreenColliders>
{
	public static System.Action OnCollidersCalculated;

	// Each holds a BoxCollider; the ground keeps the height the scene gives it (its top face).
	public GameObject bodyLeft;
	public GameObject bodyRight;
	public GameObject bodyTop;
	public GameObject bodyBottom;

	// Viewport fraction from the top where the top wall sits.
	public float topFactor;
	public int numLocationLayer;
	public float thickness = 1.0f;
	public float depth = 10.0f;

	private void Start()
	{
		// Measured on the plane z = 0, as CameraController does when it moves the top wall.
		Camera cam = Camera.main;
		float distance = cam.transform.position.z;
		Vector3 leftBottom = cam.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, distance));
		Vector3 rightTop = cam.ViewportToWorldPoint(new Vector3(1.0f, 1.0f - topFactor, distance));

		float bottom = bodyBottom.transform.position.y;
		float width = leftBottom.x - rightTop.x;
		float height = rightTop.y - bottom;
		float middleX = (leftBottom.x + rightTop.x) * 0.5f;
		float middleY = (rightTop.y + bottom) * 0.5f;

		Place(bodyLeft, new Vector3(leftBottom.x, middleY, 0.0f), new Vector3(thickness, height * 3.0f, depth), new Vector3(thickness * 0.5f, 0.0f, 0.0f));
		Place(bodyRight, new Vector3(rightTop.x, middleY, 0.0f), new Vector3(thickness, height * 3.0f, depth), new Vector3(-thickness * 0.5f, 0.0f, 0.0f));
		Place(bodyTop, new Vector3(middleX, rightTop.y, 0.0f), new Vector3(width + thickness * 2.0f, thickness, depth), new Vector3(0.0f, thickness * 0.5f, 0.0f));
		Place(bodyBottom, new Vector3(middleX, bottom, 0.0f), new Vector3(width + thickness * 2.0f, thickness, depth), new Vector3(0.0f, -thickness * 0.5f, 0.0f));

		if (OnCollidersCalculated != null)
		{
			OnCollidersCalculated();
		}
		EventManager.NotifyLoadedScreenColliders();
	}

	private void Place(GameObject body, Vector3 position, Vector3 size, Vector3 center)
	{
		body.transform.position = position;
		BoxCollider box = body.GetComponent<BoxCollider>();
		box.size = size;
		box.center = center;
	}

	// Clamps a point inside the walls, keeping the given margins from each of them.
	public Vector3 CorrectPoisition(Vector3 pos, float left, float right, float top, float bottom)
	{
		float maxX = MaxPositionX() - left;
		float minX = MinPositionX() + right;
		float maxY = MaxPositionY() - top;
		float minY = bodyBottom.transform.position.y + bottom;

		if (pos.x > maxX)
		{
			pos.x = maxX;
		}
		else if (pos.x < minX)
		{
			pos.x = minX;
		}

		if (pos.y > maxY)
		{
			pos.y = maxY;
		}
		else if (pos.y < minY)
		{
			pos.y = minY;
		}

		return pos;
	}

	// World x of the screen-right edge.
	public float MinPositionX()
	{
		return bodyRight.transform.position.x;
	}

	// World x of the screen-left edge.
	public float MaxPositionX()
	{
		return bodyLeft.transform.position.x;
	}

	public float MaxPositionY()
	{
		return bodyTop.transform.position.y;
	}
}
