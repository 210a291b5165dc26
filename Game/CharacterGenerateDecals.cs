/*
 * Projects marker transforms into viewport coordinates under an orthographic main camera and
 * passes each point, with a model and bone, to the DecalSystem singleton. GenerageDecals drives
 * the pass. It turns the character by the yaw offset and poses the camera for each decal side. It
 * then makes a decal for every DecalTarget child, destroys each parent and finally calls
 * CameraController.InitCamera. It also caches the Character that the GenerateDecal overloads read,
 * so it must run before GenerateDecalFromTransforms or the three-argument overload.
 */
using UnityEngine;
using DecalSystem;

public class CharacterGenerateDecals : MonoBehaviour 
{
	public Transform head;
	public Transform pelvis;
	public Transform spinne;
	public Transform frontSpinne;
	
	public Transform leftArm;
	public Transform leftForearm;	
	public Transform rightArm;
	public Transform rightForearm;
	
	public Transform leftThigh;
	public Transform leftCalf;
	public Transform rightThigh;
	public Transform rightCalf;

    /// <summary>
    /// Each parent's DecalTarget children are handled in child order, and the parent is destroyed
    /// afterwards even when the decal system is disabled.
    /// </summary>
    public Transform[] decalTargetParents;

    /// <summary>
    /// Degrees added to the character's current yaw before any camera pose is used.
    /// </summary>
    public float characterYawOffset;
	
	private Character m_character;
	/// <summary>
	/// Half-width of the random jitter added to viewport coordinates; it is reset to 0 in
	/// GenerageDecals and set nowhere else, so no jitter is applied.
	/// </summary>
	private float m_sizeRandom;
	
	
	//create decals, points clothes in world and create decals on target
	public void GenerageDecals()
	{
		m_sizeRandom = 0.0f;
		
		m_character = GetComponent<Character>();

        Vector3 camPos = Camera.main.transform.position;
		Vector3 characterPos = m_character.transform.position;
		// The character's yaw is applied before the camera poses, so the fixed camera directions
		// match the model's sides.
		characterPos.z += 10; 
       	characterPos.y += 2;
	
		// When the decal system is disabled, the camera and yaw are left alone and no decals are
		// made, but the loop below still destroys every target parent.
		if (Singleton<DecalSystem.DecalSystem>.Instance.isEnabled)
		{
			Camera.main.orthographic = true;
			// With orthographic size 1 the view is 2 world units tall, and viewport positions do
			// not change with distance from the camera.
			Camera.main.orthographicSize = 1;
	        Camera.main.transform.position = characterPos;

            CharacterSetYaw(m_character.transform.eulerAngles.y + characterYawOffset);
            
		}
		
		DecalSystem.SideDecal oldSide = DecalSystem.SideDecal.SD_FRONT;
        foreach (var targetPrnt in decalTargetParents)
		{
			if (Singleton<DecalSystem.DecalSystem>.Instance.isEnabled)
			{
                for (int i = 0; i < targetPrnt.childCount; i++)
                {
                    Transform target = targetPrnt.GetChild(i);
                    DecalTarget dTarget = target.GetComponent<DecalTarget>();

                    if (dTarget)
                    {
                        // The camera is moved only when the side changes from the last target, so
                        // targets grouped by side save moves. The first SD_FRONT target keeps the
                        // starting camera pose, because oldSide starts as front.
                        if (dTarget.enabled && dTarget.sideDecal != oldSide)
                        {
                            switch (dTarget.sideDecal)
                            {
                                case SideDecal.SD_FRONT:
                                    Camera.main.transform.forward = new Vector3(0, 0, -1);
                                    Camera.main.transform.position = new Vector3(0, 0.5f, 5);
                                    break;
                                case SideDecal.SD_LEFT:
                                    Camera.main.transform.forward = new Vector3(1, 0, 0);
                                    Camera.main.transform.position = new Vector3(-5, 0.5f, 0);
                                    break;
                                case SideDecal.SD_RIGHT:
                                    Camera.main.transform.forward = new Vector3(-1, 0, 0);
                                    Camera.main.transform.position = new Vector3(5, 0.5f, 0);
                                    break;
                                case SideDecal.SD_BACK:
                                    Camera.main.transform.forward = new Vector3(0, 0, 1);
                                    Camera.main.transform.position = new Vector3(0, 0.5f, -5);
                                    break;
                            }
                        }

                        GameObject model = dTarget.model;
                        if (model == null)
                        {
                            model = m_character.model;
                        }
                        
                        GenerateDecal(model, dTarget.transform, dTarget.target, dTarget.sideDecal);
                        // A disabled target still gets a decal but neither moves the camera nor
                        // updates oldSide, so it is projected with whatever pose the previous
                        // enabled target left.
                        if (dTarget.enabled)
                            oldSide = dTarget.sideDecal;
                    }
                }
			}
			
			// destroy all target
			if (targetPrnt != null)
				Destroy(targetPrnt.gameObject);
		}

		Singleton<CameraController>.Instance.InitCamera();
	}
	
	/// <summary>
	/// Reads the character model cached by GenerageDecals, so that method must have run first; each
	/// target is destroyed right after its decal is generated.
	/// </summary>
	public void GenerateDecalFromTransforms(Transform[] targets, Transform boneTarget, DecalSystem.SideDecal typeSide)
	{
		foreach (Transform target in targets)
		{
        	GenerateDecal(target, boneTarget, typeSide);
			Destroy(target.gameObject);
		}
	}
	
	/// <summary>
	/// The target position becomes viewport coordinates (0 to 1) under the current camera pose, so
	/// the camera must already face the right side.
	/// </summary>
	public bool GenerateDecal(Transform target, Transform boneTarget, DecalSystem.SideDecal typeSide)
	{	
		Vector3 pos = Camera.main.WorldToViewportPoint(target.position);
		pos.x += RandomFromCenter(0.0f);
       	pos.y -= RandomFromCenter(0.0f);
		
		return Singleton<DecalSystem.DecalSystem>.Instance.GenerateDecal(m_character.model, boneTarget, pos, typeSide);
	}
	
	// variant target
	public bool GenerateDecal(GameObject model, Transform target, Transform boneTarget, DecalSystem.SideDecal typeSide)
	{	
		Vector3 pos = Camera.main.WorldToViewportPoint(target.position);
		pos.x += RandomFromCenter(0.0f);
       	pos.y -= RandomFromCenter(0.0f);
		
		return Singleton<DecalSystem.DecalSystem>.Instance.GenerateDecal(model, boneTarget, pos, typeSide);
	}

	/// <summary>
	/// Example: with m_sizeRandom 0.1 and val 0 the result lies between -0.1 and 0.1; with
	/// m_sizeRandom 0 it returns val exactly.
	/// </summary>
	public float RandomFromCenter(float val)
	{
        return Random.Range(val - m_sizeRandom, val + m_sizeRandom);
	}
	
    /// <summary>
    /// Only the y Euler angle is replaced and x and z are kept. Example: a current yaw of 30 with
    /// characterYawOffset 180 gives 210.
    /// </summary>
    public void CharacterSetYaw(float yaw)
    {
        Vector3 euler = m_character.transform.eulerAngles;
        euler.y = yaw;   
        m_character.transform.eulerAngles = euler;
    }
}
