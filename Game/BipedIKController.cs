/*
 * Holds references to a BipedIK solver and to look-at and foot targets; its update methods do
 * nothing.
 */
using UnityEngine;

public class BipedIKController : MonoBehaviour {
	
	void Start () {
	}
	
	void Update () {
	}
	
	void LateUpdate() {
	}

	public RootMotion.FinalIK.BipedIK bipedIK;
	public Transform lookAtTarget;
	public Transform leftFootTarget,rightFootTarget;
}
