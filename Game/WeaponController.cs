/*
 * Manages the selectable weapons. Start loads every Weapon from the Resources "Weapons" folder
 * into a name-keyed dictionary and selects the saved weapon, or setActiveWeaponNameOnStart if none
 * is saved; the choice is saved again on quit or pause. The InitWeapon overloads turn screen
 * positions into a spawn point, direction and extra force for the selected prefab. Joint weapons
 * instead attach to a picked object and are anchored by a later tap. Shooting types keep a
 * separate instance that ShotWeaponUpdate places while aiming. Slides go to the weapon spawned
 * last.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class WeaponController : Singleton<WeaponController>, ISlideListener {

	public string setActiveWeaponNameOnStart;

	public Character character;
	public float minDistToCharacter;
	public SliderController sliderController;

	public Transform targetWeapon;
	public Transform targetShowWeapon;
	public Transform targetHead;

	public JointObject jointObject;

	public int layerChar;
	public int layerWeaponNoCollideChar;
	public int layerLocation;

	public float marginBorderLeft;
	public float marginBorderRight;
	public float marginBorderTop;
	public float marginBorderBottom;

	public float marginShotWeaponBorderLeft;
	public float marginShotWeaponBorderRight;
	public float marginShotWeaponBorderTop;

	public float createWeaponPositionZ;

	/// <summary>
	/// Prefabs keyed by asset name, filled once by InitOnStart.
	/// </summary>
	Dictionary<string, Weapon> m_weapons = new Dictionary<string, Weapon>();

	/// <summary>
	/// Selected prefab; null until SetWeapon succeeds, and most spawning members return null while
	/// it is null.
	/// </summary>
	Weapon m_currWeaponPrefab;
	/// <summary>
	/// Joint weapon attached at one end and waiting for the tap that anchors its other end; null
	/// when none is pending.
	/// </summary>
	Weapon m_currWeaponJoint;

	string m_currWeaponName;

	/// <summary>
	/// Persistent instance of the selected shooting prefab, shown while aiming; it exists only
	/// after a WT_SHOOT weapon has been selected.
	/// </summary>
	Weapon m_shotWeapon;
	Weapon m_lastWeapon;
	
	/// <summary>
	/// Every joint weapon created, so DestroyAllJoint can remove them together.
	/// </summary>
	List<Weapon> m_createdJoints = new List<Weapon>();

	public bool m_isSniperMode;

	public Vector3 m_maxLimitSniperDirection;
	public Vector3 m_minLimitSniperDirection;

	public Vector3 m_sniperRangeIncreaseForceOnY;
	#region AccessorsM
	public bool IsShoting
	{
		get
		{
			// False when no shot instance exists; otherwise follows whether its GameObject is
			// active.
			return (m_shotWeapon ? m_shotWeapon.gameObject.activeSelf : false);
		}

	}
	public bool IsShotingCurrentWeapon
	{
		get
		{
			Weapon weapon=GetCurrentWeapon();
			if(weapon!=null&&weapon.type==Weapon.WeaponType.WT_SHOOT) {
				return true;
			} else {
				return false;
			}
		}
	}
	public bool IsJointCurrentWeapon
	{
		get
		{
			if (m_currWeaponPrefab != null && m_currWeaponPrefab.type == Weapon.WeaponType.WT_JOINT) {
				return true;
			} else {
				return false;
			}
		}
	}
	#endregion
	#region UnityFunctions
	void Awake()
	{
		m_currWeaponPrefab = null;
		// Registering here is what routes slides to OnSlide.
		sliderController.AddListener(this);
	}
	void OnApplicationQuit()
	{
		if(m_currWeaponPrefab != null) {
			Singleton<SaveController>.Instance.SaveWeaponName(m_currWeaponPrefab.name);
		}
	}
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus) {
			if (m_currWeaponPrefab != null) {
				Singleton<SaveController>.Instance.SaveWeaponName(m_currWeaponPrefab.name);
			}
		}
	}
	public bool IsClosePositionToChar(Vector3 startPos)
	{
		// The screen point is projected to the head's depth and flattened onto its z, so the test
		// is a distance in that plane. A distance exactly equal to minDistToCharacter still counts
		// as close.
		Vector3 newPos=Camera.main.ScreenToWorldPoint(new Vector3(startPos.x,startPos.y,Camera.main.transform.position.z-targetHead.position.z));
		newPos.z=targetHead.position.z;
		float dist=Vector3.Distance(newPos, targetHead.position);
		if(dist>minDistToCharacter) {
			return false;
		} else {
			return true;
		}
	}

	void OnEnable()
	{

	}
	void Start () {
		enabled=false;
		// The dictionary must be filled before SetWeapon looks names up below.
		InitOnStart();

		string weaponName=Singleton<SaveController>.Instance.GetWeaponName();
		if(weaponName!=string.Empty) {
			SetWeapon(weaponName);
		}

		// With no saved name the configured start weapon is selected.
		if(weaponName==string.Empty) {
			SetWeapon(setActiveWeaponNameOnStart);
		}
	}
	
	void Update () {
	}
	#endregion

	void InitOnStart()
	{
		Weapon[] weaponsArray=Resources.LoadAll<Weapon>("Weapons");
		foreach(Weapon weapon in weaponsArray) {
			// A second prefab with the same name makes Add throw ArgumentException.
			m_weapons.Add(weapon.name,weapon);
		}
	}
	#region Init weapons
	//set weapon and instance shot weapon
	public void SetWeapon(string name)
	{
		// An empty name disables the component and keeps the previous selection; selecting the
		// current name again changes nothing.
		if(name!=string.Empty) {
			if(name!=m_currWeaponName) {
				// A name with no loaded prefab throws KeyNotFoundException here.
				m_currWeaponPrefab=m_weapons[name];
				m_currWeaponName=name;
				//init shot weapon
				if(m_currWeaponPrefab.type==Weapon.WeaponType.WT_SHOOT) {
					// Only one shot instance exists at a time: the old one is destroyed before the
					// new prefab is instantiated at the origin.
					if(m_shotWeapon) {
						m_shotWeapon.Destroy();
						m_shotWeapon=null;

					}
					m_shotWeapon=m_currWeaponPrefab.InitWeapon(Vector3.zero,Vector3.zero,Vector3.zero);
				}else{
					// Non-shooting weapons keep the old shot instance but hide it.
					if(m_shotWeapon) {
						m_shotWeapon.gameObject.SetActive(false);
					}
				}
				enabled=true;
			}
		} else {
			enabled=false;
		}
	}
	//init not shot weapon
	public Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce=true)
	{
		Weapon newWeapon=null;
		if(m_currWeaponPrefab==null) {
			return null;
		}

		//do not init joint weapon
		if(!IsJointCurrentWeapon) {
			// Joint weapons skip this and get null; other weapons spawn inside the screen borders
			// reduced by the margins.
			position=ScreenColliders.Instance.CorrectPoisition(position,marginBorderLeft,marginBorderRight,
                                                               marginBorderTop,marginBorderBottom);
			newWeapon=m_currWeaponPrefab.InitWeapon(position, direction, increaseForce, isAddForce);
		}
		return newWeapon;

	}
	//init all weapon expert shot
	public Weapon InitWeapon(Vector3 position, GameObject pickObject, Vector3 pickPosition)
	{
		Vector3 newPos;
		Vector3 newDir;
		Vector3 increaseForce=new Vector3(0,0,0);
		Vector3 targetWeaponPos=targetWeapon.position;

		if(m_currWeaponPrefab==null) {
			return null;
		}
		//when this weapon is joint weapon (bow) and touch oth character but we haven't related joint point
		if(IsJointCurrentWeapon && pickObject==null && m_currWeaponJoint==null) {
			return null;
		}

		// Sniper mode applies only to non-joint weapons.
		if(m_isSniperMode && IsJointCurrentWeapon==false) {
			//get target pos
			targetWeaponPos=Camera.main.ScreenToWorldPoint(new Vector3(position.x,position.y,Camera.main.transform.position.z));
			//disable following on camera
			CameraController.Instance.DisableFollow();
			//set shot's starting position
			newPos=Camera.main.ScreenToWorldPoint(new Vector3(position.x,position.y,0.5f));
			//set direction
			newDir=(targetWeaponPos-newPos).normalized;
			// Adds jitter of up to 0.01 on x and y, then clamps the direction to the sniper
			// limits.
			newDir.x+=UnityEngine.Random.Range(-0.01f,0.01f);
			newDir.y+=UnityEngine.Random.Range(-0.01f,0.01f);
			newDir=CorrectSniperDirection(newDir);
			//set increase force
			float distance=Vector3.Distance(newPos,targetWeapon.position);
			// Force grows with the distance from the near-plane start to targetWeapon. At distance
			// 3 it is 60 along the direction, plus an upward term of 3 times a random value
			// between m_sniperRangeIncreaseForceOnY.x and .y.
			increaseForce=newDir* (distance* 20f);
			increaseForce.y+=distance*UnityEngine.Random.Range(m_sniperRangeIncreaseForceOnY.x,m_sniperRangeIncreaseForceOnY.y);
		} else {
			newPos=Camera.main.ScreenToWorldPoint(new Vector3(position.x,position.y,Camera.main.transform.position.z));
			newPos=ScreenColliders.Instance.CorrectPoisition(newPos,marginBorderLeft,marginBorderRight,
				                                              marginBorderTop,marginBorderBottom);
			// Non-sniper spawns sit at the target's depth, offset by createWeaponPositionZ.
			newPos.z=targetWeapon.position.z+createWeaponPositionZ;
			newDir=(targetWeaponPos-newPos).normalized;

			float distance=Vector3.Distance(newPos,targetWeapon.position);
			// Only an upward force is added here, 35 to 45 per unit of distance; at distance 2
			// that is between 70 and 90.
			increaseForce.y+=distance* UnityEngine.Random.Range (35f,45f);
			// Because newDir is normalized, this catches a straight vertical direction and gives
			// it a small positive x.
			if(newDir.y>=1.0f || newDir.y<=-1.0f){
				if(newDir.x<=0) {
					newDir.x=0.02f;
				}
			}
		}

		Weapon weapon=null;
		//check joint weapon or not
		if(IsJointCurrentWeapon) {
			//if touching on space joint point
			if(m_currWeaponJoint==null || pickObject!=null) {
				// Tapping an object starts a new joint at pickPosition, attaches its first end and
				// keeps it pending. An earlier pending joint is replaced but stays in
				// m_createdJoints.
				if(pickObject!=null) {
					weapon=m_currWeaponPrefab.InitWeapon(pickPosition, newDir, increaseForce,true);
					m_currWeaponJoint=weapon;
					m_currWeaponJoint.AttachJoint(pickObject);
					m_createdJoints.Add(weapon);
				}
			} else {
				//move joint to position
				m_currWeaponJoint.m_secondtJoint.AddComponent<CharacterJoint>();
				// Tapping empty space with a joint pending anchors it. The second end gets a
				// CharacterJoint, turns kinematic and has its rotation reset, then moves to the
				// tap point clamped with margins 0.1, 0.1, 0.1 and 0.
				m_currWeaponJoint.m_secondtJoint.rigidbody.isKinematic = true;
				m_currWeaponJoint.m_secondtJoint.transform.rotation = Quaternion.identity;
				newPos=ScreenColliders.Instance.CorrectPoisition(newPos,0.1f,0.1f,
				                                                    0.1f,0);
				m_currWeaponJoint.MoveToJoint(newPos);
				// The current character switches to CS_RAGDOLL_FREE and listeners are told the
				// joint is attached; the pending joint is then cleared and this path returns null.
				Singleton<CharacterChangeController>.Instance.CurrentCharacter.SetState(Character.CharState.CS_RAGDOLL_FREE,0);

                EventManager.NotifyJointsWeaponAttachToScene(m_currWeaponJoint);
				m_currWeaponJoint=null;
			}
		} else {
			weapon=m_currWeaponPrefab.InitWeapon(newPos, newDir, increaseForce,true);
			// Remembered so OnSlide can hand slides to the weapon spawned last.
			m_lastWeapon=weapon;
			if(m_isSniperMode && weapon!=null) {
				CameraController.Instance.EnableFollow(weapon.transform);
			}
		}
		return weapon;
	}
	public void DestroyJoint(Weapon joint)
	{
		// Removes the joint from the list before destroying its object, so DestroyAllJoint will
		// not touch it again.
		m_createdJoints.Remove(joint);
		Destroy(joint.gameObject);
	}
	public void DestroyAllJoint()
	{
		// Destroys every listed joint, pending or anchored, then empties the list.
		foreach(Weapon joint in m_createdJoints) {
			Destroy(joint.gameObject);
		}
		m_createdJoints.Clear();
	}
	//init shoted weapon
	public Weapon InitWeapon(Vector3 position, Vector3 beginPos)
	{
		// Shot from a drag: beginPos is where the shot starts and position is where it aims, both
		// in screen coordinates.
		Vector3 targetWeaponPos=targetWeapon.position;

		Vector3 newPos=Vector3.zero;
		Vector3 increaseForce=Vector3.zero;
		Vector3 newDir=Vector3.zero;
		
		if(m_currWeaponPrefab==null) {
			return null;
		}
		// Joint weapons never spawn through this path.
		if(IsJointCurrentWeapon) {
			return null;
		}
		
		if(m_isSniperMode) {
			Vector3 tempPosition=Vector3.zero;
			//set shot's direction
			tempPosition=Camera.main.ScreenToWorldPoint(new Vector3(position.x,position.y,Camera.main.transform.position.z*2));
			//set starting position
			newPos=Camera.main.ScreenToWorldPoint(new Vector3(beginPos.x,beginPos.y,0.5f));
			// The aim point was projected at twice the camera's z depth; the direction is then
			// clamped to the sniper limits.
			newDir=(tempPosition-newPos).normalized;
			newDir=CorrectSniperDirection(newDir);
			float distance=Vector3.Distance(tempPosition,newPos);
			increaseForce=newDir* (distance* 20f);
			increaseForce.y+=distance*UnityEngine.Random.Range(m_sniperRangeIncreaseForceOnY.x,m_sniperRangeIncreaseForceOnY.y);
		} else {
			Vector3 targetPos=Camera.main.ScreenToWorldPoint(new Vector3(position.x,position.y,Camera.main.transform.position.z));
			targetPos.z=targetWeapon.position.z;
			//set starting position
			newPos=Camera.main.ScreenToWorldPoint(new Vector3(beginPos.x,beginPos.y,Camera.main.transform.position.z));
			newPos.z=targetWeapon.position.z+createWeaponPositionZ;
			// The direction uses the start point before it is clamped to the borders further down.
			newDir=(targetPos-newPos).normalized;

			// Distance runs from the aim point to targetWeapon, not from the start, so the upward
			// force depends on where the finger ends.
			float distance=Vector3.Distance(targetPos,targetWeapon.position);
			increaseForce.y+=distance* UnityEngine.Random.Range (35f,45f);
			if(newDir.y>=1.0f || newDir.y<=-1.0f){
				if(newDir.x<=0) {
					newDir.x=0.02f;
				}
			}
			//find position in space including checked borders
			newPos=ScreenColliders.Instance.CorrectPoisition(newPos,marginBorderLeft,marginBorderRight,
			                                                    marginBorderTop,marginBorderBottom);

		}
		Weapon weapon=m_currWeaponPrefab.InitWeapon(newPos, newDir, increaseForce,true);
		m_lastWeapon=weapon;
		if(m_isSniperMode && weapon!=null) {
			CameraController.Instance.EnableFollow(weapon.transform);
		}
		return weapon;
		
	}

	Vector3 CorrectSniperDirection(Vector3 direction)
	{
		// x and y are each limited to the range between m_minLimitSniperDirection and
		// m_maxLimitSniperDirection; the result is not renormalized.
		if(direction.x>m_maxLimitSniperDirection.x) {
			direction.x=m_maxLimitSniperDirection.x;
		} else if(direction.x<m_minLimitSniperDirection.x) {
			direction.x=m_minLimitSniperDirection.x;
		}

		if(direction.y>m_maxLimitSniperDirection.y) {
			direction.y=m_maxLimitSniperDirection.y;
		} else if(direction.y<m_minLimitSniperDirection.y) {
			direction.y=m_minLimitSniperDirection.y;
		}

		if(direction.z>-m_maxLimitSniperDirection.z) {
			direction.z=-m_maxLimitSniperDirection.z;
		} else if(direction.z<m_minLimitSniperDirection.z) {
			direction.z=m_minLimitSniperDirection.z;
		}
		return direction;
	}

	#endregion

	#region shot methods
	public string GetCurrentWeaponName()
	{
		// Throws NullReferenceException while no weapon is selected.
		return m_currWeaponPrefab.name;
	}
	public Weapon GetCurrentWeapon()
	{
		return m_currWeaponPrefab;
	}
	public void ShotWeaponSetActive(bool active)
	{
		if(m_shotWeapon!=null) {
			m_shotWeapon.gameObject.SetActive(active);
		}
	}
	/// <summary>
	/// Places the shot instance under the finger while aiming. m_shotWeapon must exist, which
	/// requires a WT_SHOOT weapon to have been selected.
	/// </summary>
	public void ShotWeaponUpdate(Vector3 position,bool immediatelySet=false)
	{

		// Projects the finger onto the depth of targetShowWeapon.
		Vector3 contactPoint=Camera.main.ScreenToWorldPoint(new Vector3(position.x,position.y,Camera.main.transform.position.z-targetShowWeapon.position.z));
		contactPoint.z=targetShowWeapon.position.z;

		if(!m_shotWeapon.gameObject.activeSelf) {
			m_shotWeapon.gameObject.SetActive(true);
		}
		Vector3 headPoint=targetShowWeapon.position;
		// The weapon aims at a point 0.2 below targetShowWeapon.
		headPoint.y-=0.2f;
		//set position and rotation
		if(m_isSniperMode) {
			contactPoint=Camera.main.ScreenToWorldPoint(new Vector3(position.x,position.y,0.5f));

			Vector3 headWorldPos=Camera.main.ScreenToWorldPoint(new Vector3(position.x,position.y,Camera.main.transform.position.z));
			Vector3 targetDir=(headWorldPos-contactPoint).normalized;
			// In sniper mode the instance is parked far off screen, and Shotting receives the
			// near-plane point and the reversed view direction.
			m_shotWeapon.transform.position=new Vector3(10000,0,0);
			m_shotWeapon.Shotting(contactPoint,targetDir*-1f);
		} else {
			contactPoint=ScreenColliders.Instance.CorrectPoisition(contactPoint,marginShotWeaponBorderLeft,marginShotWeaponBorderRight,
			                                                       marginShotWeaponBorderTop,marginBorderBottom);
			// The point never drops below 0.45 in y.
			if(contactPoint.y<0.45f) {
				contactPoint.y=0.45f;
			}
			if(Singleton<CharacterChangeController>.Instance.CurrentCharacter.charState==Character.CharState.CS_FOOTING) {
				float distY=contactPoint.y-targetShowWeapon.position.y;
				float maxDistY=1f;
				if(distY<maxDistY) {
					float distX=Mathf.Abs(contactPoint.x-targetShowWeapon.position.x);
					float maxDistX=1f;//костыль
					if(distX<maxDistX) {
						// When the footed character is within 1 unit horizontally and less than 1
						// below the point, it is lifted by (1 − dx) × (1 − dy) × 1.05; for
						// example, dx 0.5 and dy 0.2 lift it by 0.42.
						contactPoint.y+=(maxDistX-distX)*(maxDistY-distY)*1.05f;
					}
				}
			}
			Vector3 dir=(headPoint-contactPoint).normalized;
			if(immediatelySet) {
				m_shotWeapon.gameObject.transform.position=contactPoint;
			} else {
				// Without immediatelySet the weapon eases toward the point, closing deltaTime × 5
				// of the gap per call, about 8% at 60 frames per second.
				m_shotWeapon.gameObject.transform.position=Vector3.Lerp(m_shotWeapon.gameObject.transform.position,contactPoint,Time.deltaTime*5f);
			}
			// Points from the finger toward the aim point below targetShowWeapon.
			m_shotWeapon.gameObject.transform.forward=dir;
			m_shotWeapon.Shotting();
		}
	}

	#endregion

	/// <summary>
	/// Only OnSlide acts; the other slider callbacks are empty.
	/// </summary>
	public void OnSlideBegin(Vector3 pos)
	{
	}
	/// <summary>
	/// Hands the slide to the weapon thrown last, which is pulled toward the finger.
	/// </summary>
	public void OnSlide(Vector3 startPos, Vector3 currPos, SliderTouch touch)
	{
		if(m_lastWeapon!=null) {
			// The pull starts from the slide's start on the target plane, projected as Weapon.Update projects the finger.
			touch.beginPos=Camera.main.ScreenToWorldPoint(new Vector3(startPos.x,startPos.y,Camera.main.transform.position.z-targetWeapon.position.z));
			touch.beginPos.z=targetWeapon.position.z;
			// With nothing spawned the slide is ignored; each call replaces the touch held by the
			// last weapon.
			m_lastWeapon.sliderTouch=touch;
		}
	}
	public void OnSlideEnd(Vector3 pos)
	{
	}
	public void OnTap(Vector3 pos)
	{
	}
}
