/*
 * Draws a debug panel on each GUI event that shows the object's local position and moves it one
 * axis at a time by 0.025. Three fields at x 200, 300 and 400 show x, y and z, and six buttons
 * below them change one axis each.
 */
using UnityEngine;

/// <summary>
/// On-screen debug panel that shows localPosition and nudges it in steps of 0.025 per click.
/// </summary>
public class ShowPosition : MonoBehaviour
{
	
	private Transform target;
	
	private void OnGUI()
	{
		Rect xRect = new Rect(200, 0, 90, 25);
		// The string TextArea returns is ignored, so typed edits are lost on the next pass and the
		// fields only display values.
		GUI.TextArea (xRect, transform.localPosition.x.ToString());
		
		Rect yRect = new Rect(300, 0, 90, 25);
		GUI.TextArea (yRect, transform.localPosition.y.ToString());
		
		Rect zRect = new Rect(400, 0, 90, 25);
		GUI.TextArea (zRect, transform.localPosition.z.ToString());
		
		
		// Each row is one axis, with x at 100, y at 135 and z at 170. The left button lowers that
		// axis and the right one raises it, and GUI.Button reports each click once.
		if (GUI.Button(new Rect(0,100,50,30),"<< x"))
		{
			// Each click moves one axis by 0.025 in local space; the other two axes are kept.
			transform.localPosition = new Vector3(transform.localPosition.x - 0.025f, transform.localPosition.y, transform.localPosition.z);
		}
		
		if (GUI.Button(new Rect(55,100,50,30),">> x"))
		{
			transform.localPosition = new Vector3(transform.localPosition.x + 0.025f, transform.localPosition.y, transform.localPosition.z);
		}
		
		
		
		if (GUI.Button(new Rect(0,135,50,30),"<< y"))
		{
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - 0.025f, transform.localPosition.z);
		}
		
		if (GUI.Button(new Rect(55,135,50,30),">> y"))
		{
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 0.025f, transform.localPosition.z);
		}
		
		
		
		
		if (GUI.Button(new Rect(0,170,50,30),"<< z"))
		{
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 0.025f);
		}
		
		if (GUI.Button(new Rect(55,170,50,30),">> z"))
		{
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z + 0.025f);
		}
	}
}
