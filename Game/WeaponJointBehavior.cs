/*
 * Clones the weapon at a position and makes each direct child's rigidbody non-kinematic so its
 * jointed parts fall free, with no force or rotation applied.
 */
using UnityEngine;

public class WeaponJointBehavior : WeaponBehavior {

	public override Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true) {

		GameObject newObj = (GameObject)Instantiate(gameObject);
		newObj.transform.position = position;

		int count = transform.childCount;
		for(int cnt = 0; cnt < count; ++cnt)
		{
			Rigidbody body = newObj.transform.GetChild(cnt).rigidbody;
			if(body != null)
				body.isKinematic = false;
		}

		return newObj.GetComponent<Weapon> ();
	}
}
