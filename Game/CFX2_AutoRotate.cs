using UnityEngine;

public class CFX2_AutoRotate : MonoBehaviour {

	public Vector3 speed = new Vector3(0.0f, 40.0f, 0.0f);
	
	// Use this for initialization
	void Start () {
		
	}
	
	
	// Update is called once per frame
	void Update () {
		// Degrees per second on each axis. The default of 40 around Y gives a full turn every 9 s.
		transform.Rotate(speed * Time.deltaTime);	
	}

}
