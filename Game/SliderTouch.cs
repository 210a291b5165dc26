using UnityEngine;

/// <summary>
/// One slide as SliderController hands it to its listeners: the finger, when and where it began.
/// </summary>
public class SliderTouch
{
	public int idTouch;
	public float beginTime;
	public Vector3 beginPos;
}
