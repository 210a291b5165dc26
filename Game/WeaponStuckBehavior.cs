/*
 * Runs a thrown weapon that is cloned and launched by InitWeapon and that can lodge in a
 * character's bones. When it hits a character, Skuck parents it to the bone, makes it kinematic
 * and moves it to a layer that no longer collides with characters, then applies damage, a push, a
 * hit animation and particles. If a child WeaponStuckTrigger exists, that trigger calls Skuck and
 * the body collision only deals damageHit. All removal goes through StartDestroy, which runs once
 * per weapon and deletes it after a delay. StartDestroy is reached when the game is not in kicking
 * mode, when the weapon rests after 2.5 s, or when it hits a location within its first 0.2 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DirType = Weapon.DirType;


public class WeaponStuckBehavior : WeaponBehavior
{

	/// <summary>
	/// Filled in Start from WeaponController, so it is zero until Start has run.
	/// </summary>
	private int charLayer = 0;

	private int locationLayer = 0;

    /// <summary>
    /// Layer the weapon moves to once stuck; WeaponStuckTrigger also checks this layer, so the
    /// weapon sticks at most once.
    /// </summary>
    private int weaponNoCharCollide = 0;
    /// <summary>
    /// Half-width of the random range around turque on each axis; zero turns the randomisation off.
    /// </summary>
    public Vector3 randomTorqueFactor = Vector3.zero;

    
    public float shotForce = 7.0f;


	public float liveTime = 0.0f;
	public Vector3 turque = Vector3.zero;

    public Vector3 rotateAngle = Vector3.zero;
	public bool isSetDir = false;
    public Weapon.DirType dirType = Weapon.DirType.DT_FORWARD;

    public float damageHit = 0f;

    private float m_destroyTime = 0f;

    /// <summary>
    /// Set in Start and reset in FixedUpdate while the weapon is stuck, so the 2.5 s rest check
    /// counts only free flight.
    /// </summary>
    private float m_createTime = 0.0f;

    private float m_destroyDelay = 0f;

    private WeaponStuckTrigger stuckTrigger;

	private void Start()
	{
        m_createTime = Time.time;

        charLayer = WeaponController.Instance.layerChar;
        locationLayer = WeaponController.Instance.layerLocation;
        weaponNoCharCollide = WeaponController.Instance.layerWeaponNoCollideChar;
        m_destroyer.isDestroyImmediately = true;

        // May be null; this decides whether the body collision or the child trigger does the
        // sticking.
        stuckTrigger = GetComponentInChildren<WeaponStuckTrigger>();

        Vector3 tvTurq = turque;
        // For example, turque.x = 5 and randomTorqueFactor.x = 2 give an x torque between 3 and 7.
        if (randomTorqueFactor != Vector3.zero)
        {
            tvTurq.x = Random.Range(tvTurq.x - randomTorqueFactor.x, tvTurq.x + randomTorqueFactor.x);
            tvTurq.y = Random.Range(tvTurq.y - randomTorqueFactor.y, tvTurq.y + randomTorqueFactor.y);
            tvTurq.z = Random.Range(tvTurq.z - randomTorqueFactor.z, tvTurq.z + randomTorqueFactor.z);
        }
        // Acceleration mode ignores the body's mass.
        rigidbody.AddRelativeTorque(tvTurq,
		                            ForceMode.Acceleration
		                            );
	}
	
	private void Update()
	{
        // Outside kicking mode the weapon is removed almost at once; the StartDestroy flag makes
        // the repeat call on every frame harmless.
        if (GameController.Instance.Type != GameController.GameType.GT_KICKING)
        {
            StartDestroy(0.02f);
        }
	}

    private void FixedUpdate()
    {
        // After 2.5 s, a weapon still flying slower than 0.4 units/s counts as at rest and is
        // removed. A stuck weapon only has its timer reset, so this check never removes it.
        if (Time.time - m_createTime > 2.5f)
        {
            if (rigidbody.isKinematic == false)
            {
                if (rigidbody.velocity.magnitude < 0.4f)
                {
                    StartDestroy(0f);
                }
            }
            else
            {
                m_createTime = Time.time;
            }
        }
        // A weapon that has fallen out of the world is destroyed directly, without the
        // StartDestroy flag or removal from the stuck list.
        if (transform.position.y < -1000)
        {
            m_destroyer.Destroy();
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // A kinematic body has already stuck, so later collisions are ignored.
        if (rigidbody.isKinematic == false)
        {
            

            if (collision.collider.gameObject.layer == charLayer)
            {
                // Without a trigger, the collision itself lodges the weapon at the first contact.
                if (stuckTrigger == null)
                {
                    Skuck(collision.collider.gameObject, collision.contacts[0].point, collision.contacts[0].normal);
                }
                else
                {
                    // With a trigger, the collision only deals damageHit; the trigger does the
                    // lodging.
                    if (damageHit > 0)
                    {
                        CharacterBone bone = collision.collider.GetComponent<CharacterBone>();
                        if (bone)
                        {
                            // A hit animation plays only on an impact above 2.5 and in normal
                            // state. A weapon to the right of the target weapon in x plays the
                            // right hit, otherwise the left.
                            if(collision.impactForceSum.magnitude > 2.5f && bone.character.charState == Character.CharState.CS_NORMAL)
                            {

                                float targetX = WeaponController.Instance.targetWeapon.transform.position.x;
                                if (transform.position.x > targetX)
                                {
                                    if (bone.character.charAnimStae != Character.CharAnimState.CAS_RIGHT_HIT)
                                    {
                                        bone.character.SetAnimState(Character.CharAnimState.CAS_RIGHT_HIT, 0f);
                                    }
                                }
                                else
                                {
                                    if (bone.character.charAnimStae != Character.CharAnimState.CAS_LEFT_HIT)
                                    {
                                        bone.character.SetAnimState(Character.CharAnimState.CAS_LEFT_HIT, 0f);
                                    }
                                }
                            }


                            Vector3 tvDir = CameraDirection(collision.contacts[0].point);
                            bone.Damage(damageHit,
                                        collision.contacts[0].point,
                                        tvDir);
                            // Half the money that a stick earns in Skuck.
                            m_weapon.EarnMoney(0.5f);
                        }
                    }
                }
            }
            else
            {
                
                // The 0.2 s grace keeps a freshly spawned weapon from vanishing when it touches a
                // location at once.
                if (Time.time - m_createTime > 0.2f && collision.collider.gameObject.layer == locationLayer)
                {
                    StartDestroy(0.1f);
                }
            }
            
        }
    }

    private IEnumerator CorutineWaitDestroy(float delay)
    {
        yield return new WaitForSeconds(delay);
        m_destroyer.Destroy();
    }

    /// <summary>
    /// Makes StartDestroy act once, however many times it is called.
    /// </summary>
    private bool m_isStartDestroy = false;
    public void StartDestroy(float delay)
    {
        if (m_isStartDestroy == false)
        {
            m_isStartDestroy = true;
            // Kinematic means stuck and listed, so the weapon is taken out of the current
            // character's stuckWeapons before it is destroyed.
            if (rigidbody.isKinematic)
            {
                CharacterChangeController.Instance.CurrentCharacter.stuckWeapons.Remove(this);
            }
            StartCoroutine(CorutineWaitDestroy(delay));
        }
    }
	
	/// <summary>
	/// Uses this object as a template: clones it, sets the orientation, then the position, then
	/// pushes the clone, and returns the clone's Weapon.
	/// </summary>
	public override Weapon InitWeapon ( Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true)
	{
		GameObject tvObj = GameObject.Instantiate(gameObject) as GameObject;
		// The axis chosen by dirType is aligned to direction first; rotateAngle is then applied on
		// top as a local rotation.
		if(isSetDir)
		{
		    switch(dirType)
		    {
		        case DirType.DT_FORWARD:
					tvObj.transform.forward = direction; 
					break;
				case DirType.DT_UP:
					tvObj.transform.up = direction;
					break;
				case DirType.DT_RIGHT:
		            tvObj.transform.right = direction;
		            break;
		    }
		}

	    if (rotateAngle != Vector3.zero)
	    {
	        tvObj.transform.Rotate(rotateAngle);
	    }

        tvObj.transform.position = position;
        // Without isAddForce the shot force is halved and increaseForce is kept in full. With
        // shotForce 7, a unit direction and zero increase, this gives 7 versus 3.5.
        if (isAddForce)
        {
            tvObj.rigidbody.AddForce(
                direction * shotForce + increaseForce,
                ForceMode.Acceleration
            );
        }
        else
        {
            tvObj.rigidbody.AddForce(
                direction * (shotForce * 0.5f) + increaseForce,
                ForceMode.Acceleration
            );
        }
        if (tvObj.audio)
        {
            AudioSystem.Instance.Play(tvObj.audio, true, false);
        }
			
		return tvObj.GetComponent<Weapon>();
	}
	
	/// <summary>
	/// Uses the same alignment as InitWeapon, so a weapon in flight can be re-aimed in the same
	/// way.
	/// </summary>
	public override void UpdateForward (Vector3 dir)
	{
	    switch(dirType)
	    {
	        case DirType.DT_FORWARD:
				transform.forward = dir; 
				break;
			case DirType.DT_UP:
				transform.up = dir;
				break;
			case DirType.DT_RIGHT:
	            transform.right = dir;
	            break;
	    }
	    if (rotateAngle != Vector3.zero)
	    {
	        transform.Rotate(rotateAngle);
	    }
	}
	
	/// <summary>
	/// Returns the axis that dirType names, or zero for any other value.
	/// </summary>
	public override Vector3 GetForward ()
	{
	    Vector3 tvV = Vector3.zero;
	    switch(dirType)
	    {
	        case DirType.DT_FORWARD:
				tvV = transform.forward;
				break;
			case DirType.DT_UP:
				tvV = transform.up;
				break;
			case DirType.DT_RIGHT:
	            tvV = transform.right;
	            break;
	    }
		return tvV;
	}
	
	public override bool IsSetDir ()
	{
		return isSetDir;
	}


    /// <summary>
    /// Called from OnCollisionEnter and WeaponStuckTrigger; acts only on the character layer. The
    /// weapon is parented, made kinematic and moved to another layer first, so further collisions
    /// and triggers leave it alone.
    /// </summary>
    public void Skuck(GameObject collider, Vector3 point, Vector3 normal)
    {
        if (collider.gameObject.layer == charLayer)
        {

            transform.parent = collider.transform;
            rigidbody.isKinematic = true;
            gameObject.layer = weaponNoCharCollide;

            CharacterBone bone = collider.GetComponent<CharacterBone>();

            // The collider of m_weapon's trigger is turned off so it cannot fire again.
            if (m_weapon.stuckTrigger != null)
            {
                m_weapon.stuckTrigger.collider.enabled = false;
            }
            // With ten weapons already stuck, the oldest is removed before this one is added, so
            // the list stays at ten.
            if (bone.character.stuckWeapons.Count > 9)
            {
                WeaponStuckBehavior tvWpn = bone.character.stuckWeapons[0];
                bone.character.stuckWeapons.RemoveAt(0);

                // An exception while destroying the old weapon is swallowed, so this weapon is
                // still added.
                try
                {
                    tvWpn.StartDestroy(Random.Range(0.5f, 1.0f));
                }
                catch {}
            }
            bone.character.stuckWeapons.Add(this);

            // Pushes the bone along the line from the weapon to the bone.
            Vector3 dir = (bone.transform.position - transform.position).normalized;
            bone.rigidbody.AddForce(dir * 200f, ForceMode.Acceleration);


            if (bone.character.charState == Character.CharState.CS_NORMAL)
            {
                float targetX = WeaponController.Instance.targetWeapon.transform.position.x;
                if (transform.position.x > targetX)
                {
                    if (bone.character.charAnimStae != Character.CharAnimState.CAS_RIGHT_HIT)
                    {
                        bone.character.SetAnimState(Character.CharAnimState.CAS_RIGHT_HIT, 0f);
                    }
                }
                else
                {
                    if (bone.character.charAnimStae != Character.CharAnimState.CAS_LEFT_HIT)
                    {
                        bone.character.SetAnimState(Character.CharAnimState.CAS_LEFT_HIT, 0f);
                    }
                }
            }

            Vector3 tvDir = CameraDirection(point);
            bone.Damage(
                damage,
                point,
                tvDir
            );
            m_weapon.EarnMoney(1);
            // Blood appears at the weapon without a trigger, or at the trigger with one; the
            // fountain effect is used when the character has one.
            if (stuckTrigger == null)
            {
                if (bone.character.particleHitBloodFountain != null)
                {
                    bone.character.ParticleHitFountainPlay(bone, transform.position, normal, particleOffsetOnDir);
                }
                else
                {
                    bone.character.ParticleHitPlay(bone, transform.position, normal, particleOffsetOnDir);
                }
            }
            else
            {
                if(bone.character.particleHitBloodFountain != null)
                {
                    bone.character.ParticleHitFountainPlay(bone, stuckTrigger.transform.position, normal, particleOffsetOnDir);
                }
                else
                {
                    bone.character.ParticleHitPlay(bone, stuckTrigger.transform.position, normal, particleOffsetOnDir);
                }
            }
        }
    }
}
