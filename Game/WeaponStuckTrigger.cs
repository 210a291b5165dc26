/*
 * Lodges the parent WeaponStuckBehavior into a character when this child trigger enters a
 * character-layer collider, passing its own position and a chosen axis as the hit normal.
 */
using UnityEngine;

public class WeaponStuckTrigger : MonoBehaviour {

	
	private WeaponStuckBehavior stuckBehavior;
	private int defLayer = 0;

    public float minForce = 0.16f;

    public enum TypeForward
    {
        TF_FORWARD = 0,
        TF_UP = 1,
        TF_RIGHT = 2
    };

    public TypeForward typeForward = TypeForward.TF_RIGHT;

	public float dirFactor = -1;
	// Use this for initialization
	void Start () {
		stuckBehavior = transform.parent.gameObject.GetComponent<WeaponStuckBehavior>();
		defLayer = gameObject.layer;
	}

	// Update is called once per frame
	void Update () {
	}

	void OnTriggerEnter(Collider other)
	{		
		// Fires only while the parent is still flying and has not yet switched to the no-collide
		// layer.
		if (other.gameObject.layer == WeaponController.Instance.layerChar 
			&& stuckBehavior.rigidbody.isKinematic == false
			&& stuckBehavior.gameObject.layer != WeaponController.Instance.layerWeaponNoCollideChar
        )
		{
			Vector3 tvDir = Vector3.zero;
			// dirFactor scales the chosen axis; the default -1 flips it, so TF_RIGHT gives
			// -transform.right.
			switch(typeForward)
			{
				case TypeForward.TF_FORWARD:
					tvDir = transform.forward * dirFactor;
					break;
				case TypeForward.TF_RIGHT:
	     	           tvDir = transform.right * dirFactor;
	     	           break;
				case TypeForward.TF_UP:
	     	           tvDir = transform.up * dirFactor;
	     	           break;
			}

	        stuckBehavior.Skuck(other.gameObject, transform.position, tvDir);
		}
	}
}
