/*
 * Sits on each bone of a ragdoll and turns collisions and hits on that bone into damage on the
 * Character, scaled by powerDamage. Ground collisions above minImpactForce also add money and
 * report the hit. Direct hits made while the character is in its normal state also start a
 * CharacterBoneIK impact reaction. GetSide classifies a hit point for decal placement.
 * SetEnabledBoneForPick moves bones between layer 8 and Unity's Ignore Raycast layer 2, keeping a
 * counter on associated bones so a shared bone is restored only when every disable on it is
 * released.
 */
using UnityEngine;
using DecalSystem;

public class CharacterBone : MonoBehaviour
{
	public Character character;
	public float minImpactForce;	
	public float powerDamage;
	
	public float minImpactForcePlaySpark;
	
	public BoneDecalSide boneDecalSide;
    public int indexBone;

    // To track rays that pass through this object.
    public CharacterBone[] m_ignoreRaycastAssociatedObjects;
    [HideInInspector]
    public int m_ignoreRaycastEffectCount = 0;

	private Transform cachedTransform;
	public new Transform transform
	{
		get
		{
			if( cachedTransform == null )
			{
				cachedTransform = base.transform;
			}
			return cachedTransform;
		}
	}
	
	void Awake()
	{
		// Uses the first Character found in the scene, replacing any value set in the inspector.
		character = FindObjectOfType(typeof(Character)) as Character;
	}
	
	void OnCollisionEnter(Collision collision)
	{	
		// Only collisions with objects on the location layer count.
		if (character != null && character.enabled && 
            collision.collider.gameObject.layer == Singleton<ScreenColliders>.Instance.numLocationLayer)
		{
            float impactForece = collision.impactForceSum.magnitude;
			if (impactForece > minImpactForce)
			{
				// The contact point is projected to the screen and back into a camera ray, so the
				// hit direction is the camera's view direction through that point.
				Vector3 screenPos = Camera.main.WorldToScreenPoint(collision.contacts[0].point);	
				Ray ray = Camera.main.ScreenPointToRay(screenPos);				
				// For example, an impact of 50 with powerDamage 2 deals 50 * 2 * 0.02 = 2 damage.
				character.Damage(this, (impactForece) * powerDamage * 0.02f, collision.contacts[0].point, ray.direction);
				Singleton<MoneyBar>.Instance.AddMoney(2, true);
				character.HitOnGround(impactForece);
			}
		}
	}
	
	public void Damage(float damage)
	{
		character.Damage(damage * powerDamage);
	}
	
 	public void Damage(float damage, Vector3 point, Vector3 direction)
	{
		if (character.charState == Character.CharState.CS_NORMAL)
		{
			CharacterBoneIK boneIK = GetComponent<CharacterBoneIK>();
            if (boneIK != null)
            {
                // The impact direction runs from the bone's centre to the hit point.
                Vector3 dir = (point - transform.position).normalized;
                boneIK.PlayImpact(dir);
            }
		}

		character.Damage(this, damage * powerDamage, point, direction);
	}
	
	// Find side on character model (front, back, left, right)
    public bool GetSide(Vector3 point, out SideDecal side)
    {	
        side = SideDecal.SD_BACK;
        Vector3 hit = (point - transform.position).normalized;
        // upAngle is in degrees (0 to 180); the sign of forwardDot tells the front half from the back.
        float upAngle = Vector3.Angle(transform.up, hit); // [0..180]
        float forwardDot = Vector3.Dot(transform.forward, hit);
		
		if (boneDecalSide == BoneDecalSide.BDS_BACK_FRONT)
		{
        	if (forwardDot < 0)
        	{
				side = SideDecal.SD_BACK;
        	}
			else
			{
				side = SideDecal.SD_FRONT;
			}
		}
		else // cube side
		{
			// Thresholds differ between the front and back halves. With upAngle 90 the side is
			// left when forwardDot is 0.3 and right when it is -0.3. With upAngle 120 it is left
			// in front and back behind.
			if (forwardDot >= 0)
	        {
	            if (upAngle > 125) side = SideDecal.SD_BACK;
	            else if (upAngle > 45) side = SideDecal.SD_LEFT;
	            else if (upAngle >= 0) side = SideDecal.SD_FRONT;
	        }
	        else
	        {
	            if (upAngle > 110) side = SideDecal.SD_BACK;
	            else if (upAngle > 55) side = SideDecal.SD_RIGHT;
	            else if (upAngle >= 0) side = SideDecal.SD_FRONT;
	        }
		}
		
        // Always returns true; side defaults to back.
        return true;
    }

    // изменения коллайдера
    public void SetEnabledBoneForPick(bool enabled)
    {
        if(enabled)
        {
            gameObject.layer = 8;
            foreach(var associBon in m_ignoreRaycastAssociatedObjects)
            {
                // The counter is clamped at zero, so extra enables do no harm.
                if( associBon.m_ignoreRaycastEffectCount > 0)
                {
                    associBon.m_ignoreRaycastEffectCount--;
                }

                // For example, two bones that disable a shared neighbour raise its count to 2.
                // Re-enabling one of them leaves the count at 1, so the neighbour stays on layer
                // 2.
                if (associBon.m_ignoreRaycastEffectCount == 0)
                {
                    associBon.gameObject.layer = 8;
                }
            }
        }
        else
        {
            gameObject.layer = 2;
            foreach (var associBon in m_ignoreRaycastAssociatedObjects)
            {
                ++associBon.m_ignoreRaycastEffectCount;

                associBon.gameObject.layer = 2;
            }
        }
    }

	public enum BoneDecalSide
    {
        BDS_BACK_FRONT,
        BDS_CUBE_SIDE
    }
}
