/*
 * Thrown explosive: InitWeapon clones this object and launches it with an impulse, and Start
 * records the spawn time used by both the fuse and the collision grace period. Outside kicking
 * mode Update removes it, otherwise it explodes once the fuse runs out or shortly after a later
 * collision. Explode sweeps a sphere toward the current character's head, pushes bones and loose
 * weapons away with distance falloff, and chains into other explosives. It damages only the
 * nearest bone, then hides the weapon and destroys it a second later.
 */
using UnityEngine;

/// <summary>
/// Thrown explosive that blows up after a fuse time or shortly after a collision.
/// </summary>
public class WeaponExplodeBehavior : WeaponBehavior {
	
	public float time = 2.0f;
	public float explodeRadius = 1.0f;
	public float expPower = 1000.0f;
	public LayerMask mask;
	public GameObject particle;
	public float shotForce = 7.0f;
	public Weapon.DirType dirType = Weapon.DirType.DT_FORWARD;
	public bool isSetDir = false;
	
	private float m_startTime;
	
	private bool m_isExploded = false;
	
	void Start () {
		m_startTime = Time.time;
		m_destroyer.isDestroyImmediately = true;
	}
	
	void Update ()
	{
		// Outside normal game mode the explosive is removed without exploding.
		if(GameController.Instance.Type != GameController.GameType.GT_KICKING)
		{
			m_destroyer.Destroy();
		}
		else if (Time.time - m_startTime > time) {
			Explode();
		}
	}
	
	public void Explode()
	{
		if(!m_isExploded)
		{
			// The flag is set before the sweep, so when a chained explosive's sweep finds this one
			// again, the call returns at once instead of recursing.
			m_isExploded = true;
			if(audio)
				AudioSystem.Instance.Play(audio);
			
			if(particle)
			{
				GameObject particleObject = (GameObject)Instantiate(particle);
				particleObject.transform.position = transform.position;
			}
			
			Vector3 checkPos = CharacterChangeController.Instance.CurrentCharacter.headBody.transform.position;
			Vector3 rayDir = (checkPos - transform.position).normalized;
			Ray ray = new Ray(transform.position, rayDir);

			// Both the sphere radius and the sweep distance are explodeRadius, and only colliders
			// on mask layers are returned.
			RaycastHit[] hits = Physics.SphereCastAll(ray, explodeRadius, explodeRadius, mask);

			// Keeps the nearest bone in range, so damage is applied once, at the closest point.
			float nearDis = 1000.0f;
			Vector3 damagePoint = Vector3.zero;
			CharacterBone damageBone = null;
			foreach(RaycastHit compHit in hits)
			{
				CharacterBone bone = compHit.collider.GetComponent<CharacterBone>();
				if(bone)
				{
					Vector3 hitDir = (bone.transform.position - transform.position).normalized;
					float dist = Vector3.Distance(bone.transform.position, transform.position);
					// Same falloff as the grenade: power = radius + 0.5 - distance, applied only
					// strictly inside the radius.
					if(dist >= explodeRadius - 0.001f) continue;
					float power = (explodeRadius + 0.5f) - dist;
					
					bone.character.RagdollFreeEnabled(true);
					// Example: radius 1, expPower 1000 and a bone 0.3 away give power 1.2 and a
					// force of 1200 along hitDir.
					bone.rigidbody.AddForce(hitDir * power * expPower);

					// The comparison is strict, so on equal distances the earlier hit keeps the
					// damage.
					if(dist < nearDis) {
						nearDis = dist;
						damagePoint = compHit.point;
						damageBone = bone;
					}
				}
				else
				{
					Weapon weapon = compHit.collider.GetComponent<Weapon>();
					if(weapon != this && weapon)
					{
						Vector3 hitDir = (weapon.transform.position - transform.position).normalized;
						float dist = Vector3.Distance(weapon.transform.position, transform.position);
						if(dist >= explodeRadius - 0.001f) continue;
						float power = (explodeRadius + 0.5f) - dist;
						
						if(weapon.type == Weapon.WeaponType.WT_EXPLODE)
						{
							weapon.GetComponent<WeaponExplodeBehavior>().Explode();
						}
						else
						{
							weapon.rigidbody.isKinematic = false;
							weapon.gameObject.layer = 10;
							
							weapon.CharCollisionDelay(0.4f);
							weapon.gameObject.transform.parent = null;
							// For a weapon whose behavior is not a WeaponStuckBehavior, the cast
							// yields null.
							CharacterChangeController.Instance.CurrentCharacter.stuckWeapons.Remove(weapon.behavior as WeaponStuckBehavior);
							// Example: radius 1 at distance 0.5 gives power 1, so with expPower
							// 1000 the impulse is 100 to 200.
							weapon.rigidbody.AddForce(hitDir * power * expPower * Random.Range(0.1f, 0.2f), ForceMode.Impulse);
						}
					}
				}
			}

			if(damageBone != null) {
				Vector3 cameraDir = base.CameraDirection(damagePoint);
				damageBone.Damage(damage, damagePoint, cameraDir);	
				m_weapon.EarnMoney(1);
			}
			
			// The weapon is hidden straight away, and destruction waits one second.
			m_weapon.Hide();
			m_destroyer.Invoke("Destroy", 1.0f);
			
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
		// A dirType outside the three cases leaves the result at Vector3.zero.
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
		return forward;
	}

	public override bool IsSetDir ()
	{
		return isSetDir;
	}
	
	public override Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true) {
		// The clone copies this component's settings, and its own Start resets the fuse timer.
		GameObject newObj = (GameObject)Instantiate(gameObject);
		newObj.transform.position = position;

		// When isAddForce is false only the shotForce part is halved; with shotForce 7 that is
		// 3.5, and increaseForce is still added in full.
		if(isAddForce)
			newObj.rigidbody.AddForce(direction * shotForce + increaseForce, ForceMode.Impulse);
		else
			newObj.rigidbody.AddForce(direction * (shotForce * 0.5f) + increaseForce, ForceMode.Impulse);

		return newObj.GetComponent<Weapon> ();
	}
	
	void OnCollisionEnter(Collision collision)
	{
		// Contacts in the first 0.2 seconds are ignored so the explosive does not blow up at
		// launch; a short random delay staggers the explosions.
		if(Time.time - m_startTime > 0.2f)
		{
			// Several contacts can schedule several delayed calls; m_isExploded lets only the
			// first one run.
			Invoke("Explode", Random.Range(0.05f, 0.1f));
		}
	}
}
