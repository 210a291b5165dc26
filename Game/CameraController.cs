/*
 * Drives the camera rig: once a character change supplies a head transform to track, LateUpdate
 * eases the rig's x toward it, holds x at the edges of the min/max band, and yaws a turn transform
 * once x passes a threshold. When a bullet is fired in sniper mode, control passes to the main
 * camera's CamFollow. Its local pose is saved first and written back in DisableFollow. Keys and
 * two-finger gestures change depth through Move and pitch through Turn. Every depth change
 * rewrites PositionZ, which in turn angles the side screen colliders.
 */
using UnityEngine;

public class CameraController : Singleton<CameraController>
{
	/// <summary>
	/// Set from the new character's targetHead on each character change; Follow reads its position
	/// every frame, so it must be set before the component is enabled.
	/// </summary>
	public Transform m_target;
	/// <summary>
	/// Per-axis limits: x bounds the band in which Follow tracks the target, z bounds the depth
	/// Move allows, and m_minPosition.z is the zero point of PositionZ.
	/// </summary>
	public Vector3 m_minPosition;
	public Vector3 m_maxPosition;
	/// <summary>
	/// Distance from x = 0 beyond which Follow starts yawing m_turnTransform; see Follow for the
	/// angle.
	/// </summary>
	public float m_distantionToTurnCamera;
	public Transform m_turnTransform;
	/// <summary>
	/// Pitch bounds in Euler degrees, applied by Turn.
	/// </summary>
	public float m_minAngle;
	public float m_maxAngle;
	/// <summary>
	/// When set, UpdateColliders rotates the left and right screen colliders with PositionZ; when
	/// clear, PositionZ changes leave them alone.
	/// </summary>
	public bool m_isCorrectedScreenColliders;
	
	private Transform m_cachedTransform;
	/// <summary>
	/// Hides the inherited transform and caches base.transform on first read, so later reads return
	/// the cached reference.
	/// </summary>
	public Transform transform
	{
		get
		{
			if( m_cachedTransform == null )
				m_cachedTransform = base.transform;
			return m_cachedTransform;
		}
	}

		
	private float m_positionZ;
	/// <summary>
	/// Depth of the rig above m_minPosition.z, e.g. min z -10 and rig z -7 give 3; setting it
	/// always reruns UpdateColliders, so write through the property rather than the field.
	/// </summary>
	public float PositionZ
	{
		get
		{
			return m_positionZ;
		}
		set
		{
			m_positionZ = value;
			UpdateColliders();
		}
	}


	/// <summary>
	/// SmoothDamp's running velocity, carried between frames so the x easing stays continuous.
	/// </summary>
	private Vector3 m_moveVelocity;
	
	private bool m_isUsedCamera;
	/// <summary>
	/// True once a two-finger move gesture has steered the camera; cleared only when no touches
	/// remain.
	/// </summary>
	public bool IsUsedCamera
	{
		get
		{
			return m_isUsedCamera;
		}
	}
	
	private bool m_cameraFollowWeapon;
	/// <summary>
	/// True while CamFollow chases a bullet; LateUpdate then skips Follow.
	/// </summary>
	public bool IsFollowWeapon
	{
		get
		{
			return m_cameraFollowWeapon;
		}
	}
	
	public Transform m_weaponTarget;
	
	private CamFollow m_camFollow;
	/// <summary>
	/// Local pose of the CamFollow transform saved by EnableFollow and written back by
	/// DisableFollow.
	/// </summary>
	public Vector3 m_cameraPosition;
	public Quaternion m_cameraRotation;
	
	void Awake()
	{
		// Starts disabled so LateUpdate does not read m_target before OnChangedCharacter sets it
		// and re-enables the component.
		enabled = false;

		CharacterChangeController.OnChangedCharacterEvent += OnChangedCharacter;
		ScreenColliders.OnCollidersCalculated += OnCollidersCalculated;
		
		// Requires Camera.main to carry a CamFollow; EnableFollow, DisableFollow and LateUpdate
		// all use it.
		m_camFollow = Camera.main.GetComponent<CamFollow>();
		
		EventManager.OnCreatedBullet += OnCreatedBullet;
	}
	
	void OnDestroy()
	{
		CharacterChangeController.OnChangedCharacterEvent -= OnChangedCharacter;
		ScreenColliders.OnCollidersCalculated -= OnCollidersCalculated;
		EventManager.OnCreatedBullet -= OnCreatedBullet;
	}
	
	void LateUpdate()
	{				
		if( !m_cameraFollowWeapon )
		{
			// No tracking while the character is being dragged as a ragdoll.
			if( Singleton<CharacterChangeController>.Instance.CurrentCharacter.charState != Character.CharState.CS_RAGDOLL_DRAG )
				Follow();
		}
		else
		{
			// Bullet-follow ends when the followed camera's z drops below 1.4 or its target is
			// gone: CamFollow stops at once and DisableFollow restores the saved pose one second
			// later; the enabled check keeps later frames from queuing the call again.
			if( m_camFollow.transform.position.z < 1.4f || m_camFollow.target == null )
			{
				if( m_camFollow.enabled )
				{
					m_camFollow.enabled = false;
					Invoke("DisableFollow", 1.0f);
				}
			}
		}
		
		Vector3 move = Vector3.zero;
		// Q/W step depth by 0.04 per frame and E/R pitch by 0.1 degrees per frame; within each
		// pair Q and E take precedence.
		if( Input.GetKey(KeyCode.Q) )
		{
			move.z = 0.04f;
			Move(move);
		}
		else if(Input.GetKey(KeyCode.W))
		{
			move.z = -0.04f;
			Move(move);
		}
		
		if( Input.GetKey(KeyCode.E) )
			Turn(0.1f);
		else if( Input.GetKey(KeyCode.R) )
			Turn(-0.1f);
	}
	
	/// <summary>
	/// The local pose is saved only when no bullet is being followed; if one already is,
	/// DisableFollow first restores the earlier pose, so the pose from before the first bullet is
	/// the one kept.
	/// </summary>
	public void EnableFollow(Transform target)
	{
		m_camFollow.target = target;
		
		if( m_cameraFollowWeapon )
		{   
			DisableFollow();
		} else 
			{  
				m_cameraPosition = m_camFollow.transform.localPosition;
				m_cameraRotation = m_camFollow.transform.localRotation;
			}
		
		m_camFollow.enabled = true;
		m_camFollow.m_followPosition = true;
		m_cameraFollowWeapon = true;
	}

	public void DisableFollow()
	{
		if( m_cameraFollowWeapon )
		{
			// Drops a delayed call queued by LateUpdate, which would otherwise end a follow
			// started after this one.
			CancelInvoke("DisableFollow");
			
			m_camFollow.enabled = false;
			m_camFollow.transform.localPosition = m_cameraPosition;
			m_camFollow.transform.localRotation = m_cameraRotation;
			
			m_cameraFollowWeapon = false;
		}
	}
	
	void OnCreatedBullet(WeaponBullet bullet)
	{		
		// Only sniper-mode shots are followed, and only when no bullet is being followed already.
		if( Singleton<WeaponController>.Instance.m_isSniperMode )
		{
			if( !m_cameraFollowWeapon )
			{			
				EnableFollow(bullet.transform);
			}
		}
	}
	
	/// <summary>
	/// Copies position and angles from the object tagged CameraTarget onto the main camera and
	/// switches it to perspective; lens settings are copied only when that object has a CameraInit.
	/// </summary>
	public void InitCamera()
	{		
		Camera.main.transform.forward = new Vector3(0, 0, -1);
		GameObject cameraTarget = GameObject.FindGameObjectWithTag("CameraTarget");
		CameraInit initCamera = cameraTarget.GetComponent<CameraInit>();
		Camera.main.transform.position = cameraTarget.transform.position;
		Camera.main.transform.eulerAngles = cameraTarget.transform.eulerAngles;
		Camera.main.orthographic = false;
		if( initCamera )
		{
			Camera.main.fieldOfView = initCamera.fieldOfView;
			Camera.main.nearClipPlane = initCamera.nearClip;
			Camera.main.farClipPlane = initCamera.farClip;
		}
		
		// Derives PositionZ from the rig's current depth so the screen colliders match the
		// starting zoom.
		PositionZ = transform.position.z - m_minPosition.z;
	}
	
	void Follow()
	{		
		Vector3 targetPos = m_target.position;
		Vector3 newPos = transform.position;
		
		// Smoothing time scales with frame time but is capped at 0.15 s; at 60 fps deltaTime × 10
		// is about 0.167, so the cap applies, while the turn factor is about 0.042.
		float timer = Time.deltaTime*10.0f;
		if( timer > 0.15f ) timer = 0.15f;
		
		newPos = Vector3.SmoothDamp(transform.position, targetPos, ref m_moveVelocity, timer);
		
		float turnTimer = Time.deltaTime*2.5f;
		if( turnTimer > 0.15f ) turnTimer = 0.15f;
		
		// Only x follows the target; y and z stay as Move left them.
		newPos.y = transform.position.y;
		newPos.z = transform.position.z;
		
		Vector3 direction = (transform.position - m_target.position).normalized;
		// Holds x still once the rig is past the min/max band and the target lies further out,
		// so the camera follows inside the band and stops at its edges.
		if( transform.position.x > m_maxPosition.x && direction.x < 0 )
		{
			newPos.x = transform.position.x;
		}
		else if( transform.position.x < m_minPosition.x && direction.x > 0 )
		{
			newPos.x = transform.position.x;
		}
		
		transform.position = newPos;
		
		// Yaw grows by 10 degrees per unit of x beyond ±m_distantionToTurnCamera, e.g. threshold 2
		// and x 3.5 give autoAngle 1.5 and a 15 degree target, eased in by Slerp at a factor of at
		// most 0.15 per frame.
		float autoAngle = 0;
		if( transform.position.x < -m_distantionToTurnCamera )
		{
			autoAngle = transform.position.x + m_distantionToTurnCamera;
		} else if( transform.position.x > m_distantionToTurnCamera )
			{
				autoAngle = transform.position.x - m_distantionToTurnCamera;
			}
		
		Quaternion turnRotation = Quaternion.AngleAxis(autoAngle*10, Vector3.up);
		m_turnTransform.localRotation = Quaternion.Slerp(m_turnTransform.localRotation, turnRotation, turnTimer);
	}
	
	void OnChangedCharacter(Character character)
	{
		// Retargets to the new character's head and enables LateUpdate, which Awake left off.
		m_target = character.targetHead;
		enabled = true;
	}
	
	void OnCollidersCalculated()
	{		
	}
	
	/// <summary>
	/// Adds the y and z offsets to the rig. It then places the top screen collider at the world
	/// height of viewport y = 1 - topFactor, using the main camera's world z as the viewport depth.
	/// </summary>
	public void Move(Vector3 move)
	{
		Vector3 newPosition = transform.position;
		newPosition.y += move.y;
		
		newPosition.z += move.z;
		// Clamping and the PositionZ update run only for a depth change, so y-only moves leave the
		// collider angles as they are.
		if( move.z != 0 )
		{
			if( newPosition.z > m_maxPosition.z )
			{
				newPosition.z = m_maxPosition.z;
			}
			else if( newPosition.z < m_minPosition.z )
			{
				newPosition.z = m_minPosition.z;
			}
			
			// PositionZ is taken from the new, clamped depth, so the colliders follow the zoom.
			PositionZ = newPosition.z - m_minPosition.z;
		}
		
		transform.position = newPosition;
		
		Vector3 calcPosition = Vector3.zero;
		// Viewport x stays 0 and y is measured down from the top by topFactor; only the resulting
		// world y is copied to the top collider.
		calcPosition.y = 1f - Singleton<ScreenColliders>.Instance.topFactor;
		calcPosition.z = Camera.main.transform.position.z;
		
		Vector3 worldPos = Camera.main.ViewportToWorldPoint(calcPosition);
		Vector3 topColliderPos = Singleton<ScreenColliders>.Instance.bodyTop.transform.position;
		topColliderPos.y = worldPos.y;
		
		Singleton<ScreenColliders>.Instance.bodyTop.transform.position = topColliderPos;
	}
	
	/// <summary>
	/// Pitches the rig by angle degrees, then clamps in Euler space where x lies in 0–360. Results
	/// below 180 are capped at m_minAngle; the rest are raised to at least m_maxAngle. E.g. with
	/// m_minAngle 20, x 19.95 plus 0.1 becomes 20.
	/// </summary>
	public void Turn(float angle)
	{
		Vector3 newAngle = transform.eulerAngles;
		newAngle.x += angle;
		
		if( newAngle.x < 180 )
		{
			if( newAngle.x > m_minAngle )
			{
				newAngle.x = m_minAngle;
			}
		}
		else if(newAngle.x < m_maxAngle)
		{
			newAngle.x = m_maxAngle;
		}
		
		transform.eulerAngles = newAngle;
	}	
	
	
	/// <summary>
	/// Finger spacing from the previous frame, reset when either finger begins; the pinch zoom uses
	/// its change.
	/// </summary>
	private float m_fingerDistantion;
	private float m_diffFingerDist;
	
	private Vector2 m_firstFingerPreviousPosition;
	private Vector2 m_secondFingerPreviousPosition;
	private Vector2 m_firstFingerStartPosition;
	private Vector2 m_secondFingerStartPosition;
	
		
	private void OnTap(TapGesture gesture)
	{
		if( gesture.Fingers.Count >= 2 )
		{
			
		}
	}

	/// <summary>
	/// Two fingers moving in nearly the same vertical direction pitch the camera by their summed
	/// vertical deltas; otherwise the change in their spacing zooms through Move. Starting a move
	/// gesture while shooting switches the shot weapon off.
	/// </summary>
	void UpdateDragFinger()
	{
		bool isUseTurnAngle = false;
		if( Input.touchCount >= 2 )
		{
			Touch firstFinger = Input.touches[0];
			Touch secondFinger = Input.touches[1];
			
			if( firstFinger.phase == TouchPhase.Began )
			{
				m_firstFingerPreviousPosition = firstFinger.position;
				m_firstFingerStartPosition = firstFinger.position;
				m_fingerDistantion = Vector2.Distance(firstFinger.position, secondFinger.position);
			}
			
			if( secondFinger.phase == TouchPhase.Began )
			{
				m_secondFingerPreviousPosition = secondFinger.position;
				m_secondFingerStartPosition = secondFinger.position;
				m_fingerDistantion = Vector2.Distance(firstFinger.position, secondFinger.position);
			}
					
			if( ( firstFinger.phase == TouchPhase.Moved ) && ( secondFinger.phase == TouchPhase.Moved ) )
			{				
				if( Singleton<CharacterChangeController>.Instance.CurrentCharacter.charState != Character.CharState.CS_RAGDOLL_DRAG )
				{
					if( Singleton<WeaponController>.Instance.IsShoting )
					{
						Singleton<WeaponController>.Instance.ShotWeaponSetActive(false);
						Singleton<InputController>.Instance.m_isShotWeaponInit = false;
					}
					
					m_isUsedCamera = true;

					Vector3 firstFingerDirection = (m_firstFingerPreviousPosition - firstFinger.position).normalized;
					Vector3 secondFingerDirection = (m_secondFingerPreviousPosition - secondFinger.position).normalized;
				
					// A vertical swipe needs both unit directions to have |y| above 0.7 and y
					// values within 0.1 of each other, e.g. both fingers moving straight up give y
					// = -1 for each.
					if( Mathf.Abs(firstFingerDirection.y - secondFingerDirection.y) < 0.1f && Mathf.Abs(firstFingerDirection.y) > 0.7f  && Mathf.Abs(secondFingerDirection.y) > 0.7f )
					{
						// E.g. 10 px from each finger gives 20 × 0.06 = 1.2 degrees.
						float totalOffset = firstFinger.deltaPosition.y + secondFinger.deltaPosition.y;
						Turn(totalOffset*0.06f);
						isUseTurnAngle = true;
					}
				}
				
				m_firstFingerPreviousPosition = firstFinger.position;
				m_secondFingerPreviousPosition = secondFinger.position;
			}
			
			// Pinch: a spacing that shrank by more than 1 pixel moves the rig toward +z (50 px
			// gives +0.5), a widening one toward -z; the spacing is re-read each frame so changes
			// do not add up.
			if( !isUseTurnAngle && Singleton<CharacterChangeController>.Instance.CurrentCharacter.charState != Character.CharState.CS_RAGDOLL_DRAG )
			{
				float currFingerDistantion = Vector2.Distance(firstFinger.position, secondFinger.position);
				float diffFingerDist = m_fingerDistantion - currFingerDistantion;
				
				if( Mathf.Abs(diffFingerDist) > 1f )
				{
					Move(new Vector3(0, 0, diffFingerDist * 0.01f));
				}
				m_fingerDistantion = currFingerDistantion;
			}
		} else if( Input.touchCount == 0 )
		{
			m_isUsedCamera = false;
		}		
	}
	
	/// <summary>
	/// Sets the left collider's y angle to 1.8 degrees per unit of PositionZ and the right one to
	/// the mirror angle, e.g. PositionZ 3 gives 5.4 and -5.4.
	/// </summary>
	void UpdateColliders()
	{
		if( m_isCorrectedScreenColliders )
		{
			Vector3 localEulerAngles = Singleton<ScreenColliders>.Instance.bodyLeft.transform.localEulerAngles;
			localEulerAngles.y = PositionZ * 1.8f;
			Singleton<ScreenColliders>.Instance.bodyLeft.transform.localEulerAngles = localEulerAngles;
			
			localEulerAngles = Singleton<ScreenColliders>.Instance.bodyRight.transform.localEulerAngles;
			localEulerAngles.y = -PositionZ * 1.8f;
			Singleton<ScreenColliders>.Instance.bodyRight.transform.localEulerAngles = localEulerAngles;
		}
	}
}
