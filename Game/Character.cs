/*
 * Tracks the character's strength and moves it between animated and physics-driven states. Damage
 * that first brings strength to zero turns the body into a free ragdoll and starts the guiTimer
 * countdown. When the countdown ends, Update restores strength. The character then gets up through
 * RagdollToAnim once all bodies have rested, with no outside joint holding them. Fingers drag the
 * ragdoll through one joint object per finger: UpdatePickRagdoll grabs a bone, UpdateDragRagdoll
 * moves the grab point, and RemoveRagdollJoint lets go. m_charState decides whether the bones are
 * kinematic and which of these steps apply.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The character on the root of each character prefab: strength, knock-out and recovery, the switch
/// between the animated body (kinematic bones) and the ragdoll, finger drags, hit animations and
/// effects.
/// </summary>
public class Character : MonoBehaviour
{
	/// <summary>
	/// NORMAL and FOOTING keep every ragdoll body kinematic so animation drives it; DRAG and FREE
	/// hand the bodies to physics. FOOTING lasts while RagdollToAnim blends the pose back, and
	/// SetAnimState ends it.
	/// </summary>
	public enum CharState
	{
		CS_NORMAL,
		CS_FOOTING,
		CS_RAGDOLL_DRAG,
		CS_RAGDOLL_FREE
	}
	
	/// <summary>
	/// GetClip maps these states to clips, and any state without its own clip falls back to
	/// idleClip.
	/// </summary>
	public enum CharAnimState
	{
		CAS_IDLE,
		CAS_LEFT_HIT,
		CAS_RIGHT_HIT
	}
	
	public float strength = 100.0f;
	[HideInInspector]
	public float currStrength;
	/// <summary>
	/// Seconds of the recovery countdown; Awake keeps the inspector value in m_defaultDelay so
	/// Start can put it back.
	/// </summary>
	public int delayReestablishStregth = 10;
	public GuiTimer guiTimer;
	[HideInInspector]
	public bool isStartStateRagdoll;
	
	public Rigidbody[] ragdollRigidBodies;
	public Rigidbody headBody;
	public Transform pelvis;
	public GameObject model;
	public Transform targetHead;
	public Transform targetShowWeapon;
	public Transform targetWeapon;
	public Transform hatPivot;
	public Transform miniGameTarget;
	public JointObject jointObject;
	
	public AnimationClip idleClip;
	public AnimationClip leftHitClip;
	public AnimationClip rightHitClip;
	
	public GameObject particleHitBlood;
	public GameObject particleHitBloodFountain;
	public bool isUseOtherParticleOnBulletHit;
	
	// A free ragdoll with strength gets up after all its bodies stayed slower than restVelocity
	// for restTime seconds.
	public float restVelocity = 0.5f;
	public float restTime = 1.0f;
	
	public List<WeaponStuckBehavior> stuckWeapons = new List<WeaponStuckBehavior>();
	
	/// <summary>
	/// Raised only by the Damage overload that takes a bone, after the strength has already been
	/// lowered.
	/// </summary>
	public event System.Action notyfiCharacterAttacked;
	
	/// <summary>
	/// Size of both drag arrays, so finger indices must run from 0 to 14.
	/// </summary>
	private const int maxFingers = 15;
	/// <summary>
	/// Static, so it is shared by every Character, and only the first Start to run calls
	/// BriefingController.Init.
	/// </summary>
	private static bool isBriefingStarted;
	
	private CharState m_charState = CharState.CS_NORMAL;
	private CharAnimState m_charAnimState = CharAnimState.CAS_IDLE;
	private CharacterAnimation m_characterAnimation;
	private CharacterAudio m_characterAudio;
	private RagdollToAnim m_ragdollToAnim;
	/// <summary>
	/// Filled in Awake at the same indices as ragdollRigidBodies, and read back by
	/// BodiesSetDefaultParametres.
	/// </summary>
	private float[] m_defaultDrags;
	private float[] m_defaultAngularDrags;
	private int m_defaultDelay;
	/// <summary>
	/// True while a countdown runs; Update needs it because guiTimer.currSecond also reads 0 when
	/// the timer is stopped.
	/// </summary>
	private bool m_isReestablish;
	private int m_pausedSecond;
	/// <summary>
	/// Seconds for which every body has stayed slower than restVelocity; SetState and HitOnGround
	/// reset it.
	/// </summary>
	private float m_restTimer;
	/// <summary>
	/// Created on first grab, parented to this character and reused for later grabs by the same
	/// finger.
	/// </summary>
	private GameObject[] m_dragObjects = new GameObject[maxFingers];
	/// <summary>
	/// Screen-space depth of the grab point, so a dragged bone keeps its distance from the camera.
	/// </summary>
	private float[] m_dragDepths = new float[maxFingers];
	
	public CharState charState { get { return m_charState; } }
	public CharAnimState charAnimStae { get { return m_charAnimState; } }
	public CharacterAnimation CharacterAnimation { get { return m_characterAnimation; } }
	public RagdollToAnim ragdollToAnimComponent { get { return m_ragdollToAnim; } }
	public float percentStrength { get { return currStrength / strength * 100.0f; } }
	public bool IsZeroStrength { get { return currStrength <= 0; } }
	public Vector3 CharacterPosition { get { return pelvis.position; } }
	
	void Awake()
	{
		m_characterAnimation = GetComponent<CharacterAnimation>();
		m_characterAudio = GetComponent<CharacterAudio>();
		m_ragdollToAnim = GetComponent<RagdollToAnim>();
		
		m_defaultDrags = new float[ragdollRigidBodies.Length];
		m_defaultAngularDrags = new float[ragdollRigidBodies.Length];
		for (int i = 0; i < ragdollRigidBodies.Length; i++)
		{
			m_defaultDrags[i] = ragdollRigidBodies[i].drag;
			m_defaultAngularDrags[i] = ragdollRigidBodies[i].angularDrag;
		}
		
		currStrength = strength;
		m_defaultDelay = delayReestablishStregth;
	}
	
	void Start()
	{
		// Runs before the checks below, so whatever it changes on this character is in place when
		// they read isStartStateRagdoll, currStrength and delayReestablishStregth.
		Singleton<CharacterChangeController>.Instance.RestoreCharacter(this);
		GetComponent<CharacterGenerateDecals>().GenerageDecals();
		
		SetAnimState(CharAnimState.CAS_IDLE, 0.0f);
		if (isStartStateRagdoll || IsZeroStrength)
		{
			RagdollFreeEnabled(true);
		}
		// A delay carried over from the swapped-out character counts once, then the prefab's applies.
		if (IsZeroStrength)
		{
			StartReestablish(delayReestablishStregth);
		}
		delayReestablishStregth = m_defaultDelay;
		
		// The tutorial starts once, after every scene object's Start and with the character in place.
		if (!isBriefingStarted)
		{
			isBriefingStarted = true;
			Singleton<BriefingController>.Instance.Init();
		}
	}
	
	void Update()
	{
		// Checked before the state logic, so restored strength can let a resting ragdoll get up in
		// the same frame.
		if (m_isReestablish && guiTimer.currSecond <= 0)
		{
			ReestablishAllStrength();
		}
		
		if (m_charState == CharState.CS_NORMAL)
		{
			if (m_charAnimState == CharAnimState.CAS_IDLE)
			{
				if (m_characterAnimation.IsReachedTime())
				{
					m_characterAnimation.PlayAnim();
				}
			}
			else if (!IsPlayingClip(GetClip(m_charAnimState)))
			{
				SetAnimState(CharAnimState.CAS_IDLE, 0.2f);
			}
		}
		else if (m_charState == CharState.CS_RAGDOLL_FREE)
		{
			// One fast frame starts the wait over; at 30 fps and restTime 1, about 30 slow frames
			// in a row are needed.
			m_restTimer = IsRagdollSlow() ? m_restTimer + Time.deltaTime : 0.0f;
			if (!IsZeroStrength && m_restTimer >= restTime && !IsHeldByJoint())
			{
				GetUp();
			}
		}
	}
	
	public void SetState(CharState state, int finger)
	{
		bool isRagdoll = state == CharState.CS_RAGDOLL_DRAG || state == CharState.CS_RAGDOLL_FREE;
		
		if (isRagdoll)
		{
			// Stops the blend back to animation so it no longer poses bones that physics now
			// moves.
			if (m_charState == CharState.CS_FOOTING)
			{
				m_ragdollToAnim.Stop();
			}
			m_characterAnimation.Stop();
			animation.Stop();
		}
		else
		{
			// Releases every finger joint with isChangeState false, so the release cannot switch
			// the state back to FREE.
			for (int i = 0; i < maxFingers; i++)
			{
				RemoveRagdollJoint(i, false);
			}
		}
		
		m_charState = state;
		m_restTimer = 0.0f;
		CharacterBoneIK.ClearActiveBones();
		
		foreach (Rigidbody body in ragdollRigidBodies)
		{
			// Every ragdoll body goes kinematic for NORMAL and FOOTING and becomes physical for
			// DRAG and FREE.
			body.isKinematic = !isRagdoll;
		}
	}
	
	public void RagdollFreeEnabled(bool isFree)
	{
		if (!isFree)
		{
			SetState(CharState.CS_NORMAL, 0);
		}
		// A ragdoll held by fingers is already free and stays in the drag state.
		else if (m_charState != CharState.CS_RAGDOLL_DRAG)
		{
			SetState(CharState.CS_RAGDOLL_FREE, 0);
		}
	}
	
	public void SetAnimState(CharAnimState state, float fade)
	{
		m_charAnimState = state;
		
		if (state == CharAnimState.CAS_IDLE)
		{
			// The idle pose at the end of the blend back from the ragdoll ends the ragdoll state.
			if (m_charState == CharState.CS_FOOTING)
			{
				SetState(CharState.CS_NORMAL, 0);
				m_characterAnimation.InitTime();
			}
		}
		else
		{
			// A hit clip stops the idle extras that CharacterAnimation plays from Update.
			m_characterAnimation.Stop();
		}
		
		AnimationClip clip = GetClip(state);
		if (clip != null)
		{
			if (fade > 0)
			{
				animation.CrossFade(clip.name, fade);
			}
			else
			{
				animation.Play(clip.name);
			}
		}
	}
	
	// A hit on a bone is an attack; the tutorial's third attack then deals its 100 through
	// Damage(float), which does not count as another one.
	public void Damage(CharacterBone bone, float damage, Vector3 point, Vector3 direction)
	{
		Damage(damage);
		if (notyfiCharacterAttacked != null)
		{
			notyfiCharacterAttacked();
		}
	}
	
	public void Damage(float damage)
	{
		// Only the step from above zero to zero knocks the character out. For example, 30 left and
		// 50 damage gives 0, a ragdoll, the die sound and a countdown; later damage at zero plays
		// nothing.
		bool wasZero = IsZeroStrength;
		currStrength = Mathf.Max(0.0f, currStrength - damage);
		m_characterAnimation.InitTime();
		
		if (!wasZero)
		{
			if (IsZeroStrength)
			{
				RagdollFreeEnabled(true);
				m_characterAudio.PlayDie();
				StartReestablish(delayReestablishStregth);
			}
			else
			{
				m_characterAudio.PlayHit();
			}
		}
	}
	
	public void DamageWithoutEvents(float damage, Vector3 point, CharacterBone bone)
	{
		// Plays no sound, makes no ragdoll and starts no countdown, so reaching zero here leaves
		// the character at zero until ReestablishAllStrength or EnableRestablishState runs.
		currStrength = Mathf.Max(0.0f, currStrength - damage);
	}
	
	public void ReestablishAllStrength()
	{
		bool wasZero = IsZeroStrength;
		
		m_isReestablish = false;
		guiTimer.StopTimer();
		currStrength = strength;
		
		// A resting free ragdoll then gets up in Update.
		if (wasZero)
		{
			m_characterAudio.PlayWakeUp();
		}
	}
	
	// Stops the recovery countdown and keeps the seconds it had left.
	public void ResetEvents()
	{
		// Seconds are kept only from a running countdown; otherwise a later resume starts from 0.
		m_pausedSecond = m_isReestablish ? guiTimer.currSecond : 0;
		m_isReestablish = false;
		guiTimer.StopTimer();
	}
	
	// Back to zero strength with a running countdown: true resumes the seconds ResetEvents kept,
	// false starts a full one.
	public void EnableRestablishState(bool isResume)
	{
		// Sets strength to zero without turning on the ragdoll.
		currStrength = 0.0f;
		StartReestablish(isResume ? m_pausedSecond : delayReestablishStregth);
	}
	
	public void HitOnGround(float impactForce)
	{
		// A body that still hits the ground is not at rest.
		m_restTimer = 0.0f;
	}
	
	public bool PickRagdoll(Vector2 screenPos)
	{
		RaycastHit hit;
		return PickRagdoll(screenPos, out hit, true);
	}
	
	// isCheckDrag: the pick is for a drag, which is refused while the character gets up or is
	// disabled.
	public bool PickRagdoll(Vector2 screenPos, out RaycastHit hit, bool isCheckDrag)
	{
		hit = new RaycastHit();
		if (isCheckDrag && (!enabled || m_charState == CharState.CS_FOOTING))
		{
			return false;
		}
		
		bool isHit = false;
		float minDistance = Mathf.Infinity;
		// RaycastAll returns hits in no set order, so the nearest hit on one of this character's
		// own bones wins. For example, a bone at 3 beats one at 5, and bones of other characters
		// are skipped.
		foreach (RaycastHit h in Physics.RaycastAll(Camera.main.ScreenPointToRay(screenPos)))
		{
			CharacterBone bone = h.collider.GetComponent<CharacterBone>();
			if (bone != null && bone.character == this && h.distance < minDistance)
			{
				minDistance = h.distance;
				hit = h;
				isHit = true;
			}
		}
		return isHit;
	}
	
	public bool UpdatePickRagdoll(Vector2 startPos, int finger)
	{
		RaycastHit hit;
		// Only a bone with a rigidbody can be tied to a drag joint.
		if (!PickRagdoll(startPos, out hit, true) || hit.collider.rigidbody == null)
		{
			return false;
		}
		
		if (m_dragObjects[finger] == null)
		{
			m_dragObjects[finger] = new GameObject("DragJoint" + finger);
			m_dragObjects[finger].transform.parent = transform;
		}
		Joint joint = m_dragObjects[finger].GetComponent<Joint>();
		if (joint == null)
		{
			joint = m_dragObjects[finger].AddComponent<CharacterJoint>();
		}
		
		m_dragObjects[finger].transform.position = hit.point;
		// Screen z of the hit, kept so UpdateDragRagdoll can turn later 2D positions back into
		// world points at this depth.
		m_dragDepths[finger] = Camera.main.WorldToScreenPoint(hit.point).z;
		joint.connectedBody = hit.collider.rigidbody;
		return true;
	}
	
	public bool UpdateDragRagdoll(Vector2 pos, int finger)
	{
		Joint joint = GetDragJoint(finger);
		// Grabbing does not change the state, so the drag moves nothing until the character is in
		// CS_RAGDOLL_DRAG.
		if (joint == null || joint.connectedBody == null || m_charState != CharState.CS_RAGDOLL_DRAG)
		{
			return false;
		}
		
		joint.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_dragDepths[finger]));
		return true;
	}
	
	// isChangeState: when the last finger lets go, the held ragdoll becomes a free one.
	public void RemoveRagdollJoint(int finger, bool isChangeState)
	{
		Joint joint = GetDragJoint(finger);
		if (joint != null)
		{
			joint.connectedBody = null;
		}
		
		if (isChangeState && m_charState == CharState.CS_RAGDOLL_DRAG)
		{
			// Any other finger still holding a body keeps the drag state.
			for (int i = 0; i < maxFingers; i++)
			{
				joint = GetDragJoint(i);
				if (joint != null && joint.connectedBody != null)
				{
					return;
				}
			}
			SetState(CharState.CS_RAGDOLL_FREE, finger);
		}
	}
	
	public Rigidbody GetBodyHead()
	{
		return headBody;
	}
	
	public void BodiesSetParametres(float drag, float angularDrag)
	{
		foreach (Rigidbody body in ragdollRigidBodies)
		{
			body.drag = drag;
			body.angularDrag = angularDrag;
		}
	}
	
	public void BodiesSetDefaultParametres()
	{
		for (int i = 0; i < ragdollRigidBodies.Length; i++)
		{
			ragdollRigidBodies[i].drag = m_defaultDrags[i];
			ragdollRigidBodies[i].angularDrag = m_defaultAngularDrags[i];
		}
	}
	
	public void BodiesVelocityZeroing()
	{
		foreach (Rigidbody body in ragdollRigidBodies)
		{
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}
	}
	
	public void DestroyStuckWeapons()
	{
		// Clears the list and works on a copy, so changes to stuckWeapons during StartDestroy
		// cannot disturb the loop.
		List<WeaponStuckBehavior> weapons = new List<WeaponStuckBehavior>(stuckWeapons);
		stuckWeapons.Clear();
		foreach (WeaponStuckBehavior weapon in weapons)
		{
			weapon.StartDestroy(0.0f);
		}
	}
	
	public void ParticleHitPlay(CharacterBone bone, Vector3 pos, Vector3 normal, float offsetOnDir)
	{
		PlayParticle(particleHitBlood, bone, pos, normal, offsetOnDir, false);
	}
	
	// The fountain stays on the bone it comes out of.
	public void ParticleHitFountainPlay(CharacterBone bone, Vector3 pos, Vector3 normal, float offsetOnDir)
	{
		PlayParticle(particleHitBloodFountain, bone, pos, normal, offsetOnDir, true);
	}
	
	public void SetMaterial(Material material)
	{
		foreach (Renderer item in model.GetComponentsInChildren<Renderer>())
		{
			item.material = material;
		}
	}
	
	public void Destroy()
	{
		guiTimer.StopTimer();
		Destroy(gameObject);
	}
	
	private void StartReestablish(int seconds)
	{
		m_isReestablish = true;
		guiTimer.StartTimer(seconds);
	}
	
	private void GetUp()
	{
		// Velocities are cleared before SetState makes the bodies kinematic for the blend.
		BodiesVelocityZeroing();
		SetState(CharState.CS_FOOTING, 0);
		m_ragdollToAnim.Play();
	}
	
	private bool IsRagdollSlow()
	{
		foreach (Rigidbody body in ragdollRigidBodies)
		{
			// Only linear speed counts; spinning bodies can still count as slow.
			if (body.velocity.magnitude > restVelocity)
			{
				return false;
			}
		}
		return true;
	}
	
	// True while a joint that is not part of this character (a joint weapon) holds one of its bodies.
	private bool IsHeldByJoint()
	{
		foreach (Joint joint in FindObjectsOfType(typeof(Joint)))
		{
			if (joint.connectedBody != null && System.Array.IndexOf(ragdollRigidBodies, joint.connectedBody) >= 0)
			{
				Transform t = joint.transform;
				// Joints below this character's own transform, such as the finger drag objects,
				// are skipped by walking up their parents.
				while (t != null && t != transform)
				{
					t = t.parent;
				}
				if (t == null)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	private Joint GetDragJoint(int finger)
	{
		if (m_dragObjects[finger] == null)
		{
			return null;
		}
		return m_dragObjects[finger].GetComponent<Joint>();
	}
	
	private AnimationClip GetClip(CharAnimState state)
	{
		switch (state)
		{
			case CharAnimState.CAS_LEFT_HIT:
				return leftHitClip;
			case CharAnimState.CAS_RIGHT_HIT:
				return rightHitClip;
		}
		return idleClip;
	}
	
	private bool IsPlayingClip(AnimationClip clip)
	{
		return clip != null && animation.IsPlaying(clip.name);
	}
	
	private void PlayParticle(GameObject prefab, CharacterBone bone, Vector3 pos, Vector3 normal, float offsetOnDir, bool isAttach)
	{
		GameObject particle = (GameObject)Instantiate(prefab);
		// The particle is moved offsetOnDir along the normal; for example, 0.1 with an upward
		// normal puts it 0.1 above pos.
		particle.transform.position = pos + normal * offsetOnDir;
		particle.transform.forward = normal;
		if (isAttach)
		{
			particle.transform.parent = bone.transform;
		}
		particle.particleSystem.Play();
	}
}
