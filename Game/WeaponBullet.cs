/*
 * Moves a fired projectile each physics step, removes it ten seconds after Start, and resolves
 * only its first collision. A plain bullet damages and pushes the CharacterBone it strikes, or
 * knocks a stuck Weapon loose, then spawns a hit particle. A grenade instead sweeps a sphere from
 * its impact point, throws nearby bones and weapons outward and damages one bone.
 * WeaponShotBehavior creates each bullet, calls Init and sets weaponShotBehavior, which the hit
 * code needs for camera direction and earnings.
 */
using UnityEngine;
public class WeaponBullet : MonoBehaviour {
	public float speed = 0.1f;
	public float expPower = 100.0f;
	public float explodeRadius = 1.0f;
	public float speedY = 5.0f;
	public int charLayer;
	public bool isGranate;
	public GameObject granateParticlePrefab;
	public LayerMask mask;
	public GameObject hitParticle;
	public GameObject hitOnCharParticle;
	[HideInInspector]
	public WeaponShotBehavior weaponShotBehavior;
	[HideInInspector]
	public bool isCharToRagdoll;
	[HideInInspector]
	public float bulletDamage;
	public float particleOffsetOnDir = 0.04f;

	Vector3 m_direction;

	private float power = 1.0f;
	private GameObject m_flameParticle;
	private bool m_isHit;

	float m_startTime;

	void Start()
	{
		m_isHit = false;
		m_startTime = Time.time;
	}

	void FixedUpdate () {

		Vector3 movePosition = transform.position;
		// Travel is opposite transform.forward, by speed units per fixed step rather than per
		// second, so the rate follows the physics timestep.
		movePosition -=	transform.forward * speed;

		if (isGranate) {
			movePosition.y -= speedY;
		}
		transform.position = movePosition;

		// Lifetime counts from Start, so a bullet that never hits is removed ten seconds after its
		// first frame.
		if (Time.time - m_startTime > 10) {
			Destroy(gameObject);
		}
	}

	public void Init(Vector3 dir, float damage, float bulletPower)
	{
		m_direction = dir;
		transform.forward = m_direction;
		bulletDamage = damage;
		// Scales the prefab value in place; for example expPower 100 with bulletPower 1.5 becomes
		// 150, and a second Init call would multiply again.
		expPower *= bulletPower;
	}

	void OnCollisionEnter(Collision collision)
	{
		// Only the first contact is handled; later contacts are ignored until Free destroys the
		// object.
		if (!m_isHit) {
			m_isHit = true;

			CharacterBone bone = null;

			if (collision.collider.gameObject.layer == charLayer) {
				if (!isGranate) {
					bone = collision.collider.GetComponent<CharacterBone> ();
					if (bone != null) {
						Vector3 cameraDir = weaponShotBehavior.CameraDirection ();
						
						if (isCharToRagdoll) {
							
							bone.character.RagdollFreeEnabled(true);
							Vector3 hitDir = (bone.transform.position - transform.position).normalized;
							bone.rigidbody.AddForce (hitDir * expPower);
						}

						weaponShotBehavior.weapon.EarnMoney(1);

						// A dynamic bone gets an impulse along the bullet's travel; a kinematic
						// bone in normal state plays a left or right hit animation instead, chosen
						// by which side of the target weapon's x the bullet is on.
						if(!bone.rigidbody.isKinematic)
							bone.rigidbody.AddForce (transform.forward * -expPower, ForceMode.Impulse);
						else
						{
							if(bone.character.charState ==  Character.CharState.CS_NORMAL)
							{
								float targetX = Singleton<WeaponController>.Instance.targetWeapon.transform.position.x;
								if(transform.position.x > targetX)
									bone.character.SetAnimState(Character.CharAnimState.CAS_RIGHT_HIT, 0);
								else 
									bone.character.SetAnimState(Character.CharAnimState.CAS_LEFT_HIT, 0);
							}
						}
						bone.Damage (bulletDamage, collision.contacts [0].point, cameraDir);
					}
				}
			}
			else // Not collision on Char collider
			{
				if(!isGranate)
				{
					Weapon weapon = collision.collider.GetComponent<Weapon>();
					if(weapon)
					{
						Vector3 hitDir = transform.forward;
						if(weapon.type == Weapon.WeaponType.WT_STUCK)
						{
							// The layer check together with the switch to layer 15 keeps one
							// weapon from being knocked loose twice.
							if(weapon.gameObject.layer != 15)
							{
								weapon.rigidbody.isKinematic = false;
								weapon.gameObject.layer = 15;
								
								weapon.CharCollisionDelay(0.7f);
								weapon.gameObject.transform.parent = null;
								
								// With expPower 100 the horizontal part is forward times -10 to
								// -20, pushing the weapon the way the bullet travels, plus 120 to
								// 200 upward, applied at the contact point so it also spins.
								Vector3 forcePos = hitDir * expPower * -Random.Range(0.1f, 0.2f);
								forcePos.y += Random.Range(120.0f, 200.0f);
								weapon.rigidbody.AddForceAtPosition(forcePos, collision.contacts[0].point, ForceMode.Impulse);
							}
						}
					}
				}
			}



			if(isGranate)
			{
				Vector3 checkPos = CharacterChangeController.Instance.CurrentCharacter.headBody.transform.position;
				Vector3 rayDir = (checkPos - transform.position).normalized;
				Ray ray = new Ray(transform.position, rayDir);
				
				// Sweeps a sphere of radius explodeRadius from the impact point toward the current
				// character's head for a distance of explodeRadius, so only objects roughly in
				// that direction are returned.
				RaycastHit[] hits = Physics.SphereCastAll(ray, explodeRadius, explodeRadius, mask);
				int couldDamage = 0;
				if(audio)
					AudioSystem.Instance.Play(audio);
				
				foreach(RaycastHit compHit in hits)
				{
					bone = compHit.collider.GetComponent<CharacterBone>();
					if(bone)
					{
						Vector3 hitDir = (bone.transform.position - transform.position).normalized;
						float dist = Vector3.Distance(bone.transform.position, transform.position);
						// Falloff is power = explodeRadius + 0.5 - dist, so with radius 1 a bone
						// at 0.4 gets 1.1 and one near the edge about 0.5; anything at or beyond
						// the radius is skipped.
						if(dist >= explodeRadius - 0.001f) continue;
						float power = (explodeRadius + 0.5f) - dist;
						
						bone.character.RagdollFreeEnabled(true);
						bone.rigidbody.AddForce(hitDir * power * expPower);
						
						// Every bone in range is thrown, but only the first one found takes damage
						// and earns money, once per grenade.
						if(couldDamage == 0)
						{
							Vector3 cameraDir = weaponShotBehavior.CameraDirection();
							
							bone.Damage (bulletDamage, compHit.point, cameraDir);	
							weaponShotBehavior.weapon.EarnMoney(1);
							++couldDamage;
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
								weapon.rigidbody.AddForce(hitDir * power * expPower * Random.Range(0.1f, 0.25f), ForceMode.Impulse);
							}
						}
					}
				}
				
				if(granateParticlePrefab != null)
				{
					GameObject newParticle = (GameObject)Instantiate(granateParticlePrefab);
					newParticle.transform.position = transform.position;
					newParticle.particleSystem.Play();
				}
				
				collider.enabled = false;
				rigidbody.isKinematic = true;
				gameObject.SetActiveRecursively(true);
				
				Free();
			}
			else
			{
				bool couldPass = false;
				if(hitOnCharParticle != null)
				{
					bool could = false;
					if(bone != null)
					{
						could = bone.character.isUseOtherParticleOnBulletHit;
					}

					// The character-specific particle replaces the default only when a bone was
					// found on the character layer and that character asks for it; otherwise
					// hitParticle plays if set.
					if(could && collision.collider.gameObject.layer == charLayer)
					{
						GameObject newParticle = (GameObject)Instantiate(hitOnCharParticle);
						newParticle.transform.position = transform.position;
						newParticle.particleSystem.Play();
						
						couldPass = true;
					}
				}

				if(!couldPass && hitParticle != null)
				{
					GameObject newParticle = (GameObject)Instantiate(hitParticle);
					newParticle.transform.position = transform.position;
					newParticle.particleSystem.Play();
				}

				Free();
			}
		}

	}

	public void Free()
	{
		Destroy(this.gameObject);
	}
}
