/*
 * Drives a thrown or kicked weapon: InitWeapon clones the prefab, orients it along one chosen
 * local axis and launches it with an impulse, and Start then adds a spin. In kicking mode Update
 * removes the clone once it has stayed slow for liveTime or fallen far below the world; in any
 * other mode it is removed at once. Collisions damage and shove CharacterBones under a cooldown,
 * or knock stuck weapons off the current character.
 */
using UnityEngine;

public class WeaponHitBehavior : WeaponBehavior {
	
	private int charLayer;
	
	public float forceHit;
	public float shotForce = 7.0f;
	public Vector3 randomTorqueFactor = Vector3.zero;
	public Vector3 turque;
	public Vector3 rotateAngle = Vector3.zero;
	public Weapon.DirType dirType = Weapon.DirType.DT_FORWARD;
	public float liveTime = 1.0f;
	public bool isSetDir = false;
	public float minVel = 0.8f;
	
	private float m_createTime;
	private float m_startSleepTime;
	private bool m_isSleep = false;
	
	public bool isCharToRagdoll;
	private float m_hitTime;
	
	void Start () {
		m_createTime = Time.time;
		m_destroyer.isDestroyImmediately = true;
		
		charLayer = WeaponController.Instance.layerChar;
		
		Vector3 torque = turque;
		// Each torque axis is drawn within plus or minus its factor; for example turque.x 5 with
		// factor 2 gives 3 to 7.
		if(randomTorqueFactor != Vector3.zero)
		{
			torque.x = Random.Range(torque.x - randomTorqueFactor.x, torque.x + randomTorqueFactor.x);
			torque.y = Random.Range(torque.y - randomTorqueFactor.y, torque.y + randomTorqueFactor.y);
			torque.z = Random.Range(torque.z - randomTorqueFactor.z, torque.z + randomTorqueFactor.z);
		}
		rigidbody.AddRelativeTorque(torque, ForceMode.Impulse);
	}
	
	void Update ()
	{
		// Outside kicking mode the weapon is destroyed on its first Update.
		if(GameController.Instance.Type != GameController.GameType.GT_KICKING)
		{
			m_destroyer.Destroy();
		}
		else if (!m_isSleep) {
			// The rest timer starts on the first frame speed drops below minVel and any faster
			// frame resets it, so with defaults the weapon must stay under 0.8 for over one second
			// in a row.
			if (rigidbody.velocity.magnitude < minVel) {
				m_startSleepTime = Time.time;
				m_isSleep = true;
			}
		} else {
			if (rigidbody.velocity.magnitude < minVel) {
				if (Time.time - m_startSleepTime > liveTime) {
					m_destroyer.Destroy ();
				}
			} else {
				m_isSleep = false;
			}
		}

		// Removes objects that have fallen out of the world.
		if (transform.position.y < -1000)
			m_destroyer.Destroy();
	}
	
	void OnCollisionEnter (Collision collision)
	{
		if (collision.collider.gameObject.layer == charLayer) 
		{
			// m_hitTime starts at zero, so no character hit counts before 0.6 seconds of game
			// time; after that, accepted hits are at least 0.6 seconds apart.
			if (Time.time - m_hitTime > 0.6f) 
			{
				CharacterBone bone = collision.collider.GetComponent<CharacterBone> ();
				if (bone) 
				{
					{
						if(collision.impactForceSum.magnitude > 3.5f)
						{
							Vector3 cameraDir = CameraDirection();

							m_hitTime = Time.time;
							if (isCharToRagdoll) {

								// The hit that frees the ragdoll pushes with 2.5 to 3 times
								// forceHit; a ragdoll already free gets a weaker 1.5 to 2 times.
								if(bone.character.charState != Character.CharState.CS_RAGDOLL_FREE)
								{
									bone.character.RagdollFreeEnabled(true);
									Vector3 hitDir = (bone.transform.position - transform.position).normalized;

									bone.rigidbody.AddForce (hitDir * forceHit * Random.Range(2.5f, 3.0f));
								}
								else
								{
									Vector3 hitDir = (bone.transform.position - transform.position).normalized;

									bone.rigidbody.AddForce (hitDir * forceHit * Random.Range(1.5f, 2.0f));
								}
							} else {
								if(bone.character.charState ==  Character.CharState.CS_NORMAL)
								{
									float targetX = WeaponController.Instance.targetWeapon.transform.position.x;
									if(transform.position.x > targetX)
									{
										// Right or left is chosen by the weapon's x against the
										// target weapon, and the state is left alone if it already
										// matches.
										if(bone.character.charAnimStae != Character.CharAnimState.CAS_RIGHT_HIT)
											bone.character.SetAnimState(Character.CharAnimState.CAS_RIGHT_HIT, 0);
									}
									else 
									{
										if(bone.character.charAnimStae != Character.CharAnimState.CAS_LEFT_HIT)
											bone.character.SetAnimState(Character.CharAnimState.CAS_LEFT_HIT, 0);
									}
								}
							}
								
							bone.Damage (damage, collision.contacts [0].point, cameraDir);
							bone.character.ParticleHitPlay(bone, transform.position, collision.contacts[0].normal, particleOffsetOnDir);

							m_weapon.EarnMoney(1);
						}
					}
				}

			}

		}
		else if(collision.collider.gameObject.layer == 10)
		{
			// Contacts on layer 10 harder than 4 free a stuck weapon: it turns dynamic, moves to
			// layer 15, is unparented, gets 80 to 120 against the contact normal plus 120 to 180
			// upward, and leaves the current character's stuckWeapons list.
			if(collision.impactForceSum.magnitude > 4.0f)
			{
				Weapon weapon = collision.collider.GetComponent<Weapon>();
				if(weapon && weapon.type == Weapon.WeaponType.WT_STUCK)
				{
					weapon.rigidbody.isKinematic = false;
					weapon.gameObject.layer = 15;

					weapon.CharCollisionDelay(0.7f);
					weapon.gameObject.transform.parent = null;

					Vector3 hitDir = collision.contacts[0].normal;
					Vector3 forcePos = hitDir * -Random.Range(80.0f, 120.0f);
					forcePos.y += Random.Range(120.0f, 180.0f);
					weapon.rigidbody.AddForce(forcePos, ForceMode.Impulse);
					
					WeaponStuckBehavior stuckBehavior = weapon.behavior as WeaponStuckBehavior;
					CharacterChangeController.Instance.CurrentCharacter.stuckWeapons.Remove(stuckBehavior);
				}
			}
		}
	}
	
	public override void UpdateForward(Vector3 dir)
	{
		switch(dirType) {
		case Weapon.DirType.DT_FORWARD:
			transform.forward = dir;
			break;
		case Weapon.DirType.DT_UP:
			transform.up = dir;
			break;
		case Weapon.DirType.DT_RIGHT:
			transform.right = dir;
			break;
		}
	}
	
	public override Vector3 GetForward ()
	{
		Vector3 forward = Vector3.zero;
		switch(dirType) {
		case Weapon.DirType.DT_FORWARD:
			forward = transform.forward;
			break;
		case Weapon.DirType.DT_UP:
			forward = transform.up;
			break;
		case Weapon.DirType.DT_RIGHT:
			forward = transform.right;
			break;
		}

		// Each GetForward call also rotates the transform by rotateAngle, so repeated calls keep
		// turning the object.
		if(rotateAngle != Vector3.zero)
		{
			transform.Rotate(rotateAngle);
		}

		return forward;
	}
	
	public override bool IsSetDir ()
	{
		return isSetDir;
	}

	/// <summary>
	/// The clone is oriented, then rotated by rotateAngle, then placed, then launched by direction
	/// times shotForce plus increaseForce; with isAddForce false shotForce is halved, e.g. 7
	/// becomes 3.5, while increaseForce stays whole.
	/// </summary>
	public override Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true) {
		GameObject newObj = (GameObject)Instantiate(gameObject);

		if(isSetDir)
		{
			switch(dirType) {
			case Weapon.DirType.DT_FORWARD:
				newObj.transform.forward = direction;
				break;
			case Weapon.DirType.DT_UP:
				newObj.transform.up = direction;
				break;
			case Weapon.DirType.DT_RIGHT:
				newObj.transform.right = direction;
				break;
			}
		}

		if(rotateAngle != Vector3.zero)
		{
			newObj.transform.Rotate(rotateAngle);
		}

		newObj.transform.position = position;
		
		if(isAddForce)
			newObj.rigidbody.AddForce(direction * shotForce + increaseForce, ForceMode.Impulse);
		else
			newObj.rigidbody.AddForce(direction * (shotForce * 0.5f) + increaseForce, ForceMode.Impulse);
		return newObj.GetComponent<Weapon> ();
	}
}
