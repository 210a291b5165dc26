/*
 * Weapon component that holds the type, reward and price. It delegates init, shooting and
 * destruction to its WeaponBehavior. CharCollisionDelay keeps the weapon flagged as colliding
 * until a delay passes, and Update then restores the original layer. A SliderTouch assigned
 * through its property lets a finger drag push the rigidbody for up to half a second. AttachJoint
 * links the weapon to a picked body and starts a coroutine that watches for the link breaking
 * before WeaponController removes the weapon.
 */
using System;
using System.Collections;

using UnityEngine;

public class Weapon : MonoBehaviour
{
    public enum WeaponType
    {
        WT_HIT,
        WT_STUCK,
        WT_SHOOT,
        WT_EXPLODE,
		WT_JOINT
    }

    public enum DirType
    {
        DT_UP,
        DT_FORWARD,
        DT_RIGHT
    }

    public WeaponType type;
    public int money;
    public int price;

    public Renderer[] renderers;

    public GameObject m_firstJoint;
    public GameObject m_secondtJoint;

    [HideInInspector]
    public int userDataInt;

    [HideInInspector]
    public Joint m_jointToCharacter;

    private float m_charCollideDelayStartTime;
    private float m_charCollideDelay;
    private bool m_isCharCollide;
    private int m_layer;

    private WeaponBehavior m_behavior;

    [HideInInspector]
    private WeaponStuckTrigger m_stuckTrigger;

    /// <summary>
    /// Copy of money taken in Awake. EarnMoney pays from this copy, so later edits to money don't
    /// change the payout.
    /// </summary>
    private int m_money;

    private SliderTouch m_sliderTouch;
    private bool isSetSliderTouch;

    public bool isCharCollide
    {
        get
        {
            return m_isCharCollide;
        }
    }

    public SliderTouch sliderTouch
    {
        get
        {
            return m_sliderTouch;
        }
        set
        {
            m_sliderTouch = value;
            isSetSliderTouch = true;
        }
    }

    public WeaponBehavior behavior
    {
        get
        {
            if (m_behavior == null) m_behavior = GetComponent<WeaponBehavior>();
            return m_behavior;
        }
    }

    public WeaponStuckTrigger stuckTrigger
    {
        get
        {
            // Searched among children, and the result can be null, so callers check it.
            if (m_stuckTrigger == null)
                m_stuckTrigger = gameObject.GetComponentInChildren<WeaponStuckTrigger>();

            return m_stuckTrigger;
        }
    }

    private void Awake()
    {
        m_layer = gameObject.layer;
        if (m_behavior == null) m_behavior = GetComponent<WeaponBehavior>();
		
        m_money = money;
        isSetSliderTouch = false;
    }
	
    // Update is called once per frame
    private void Update()
    {
        // After the delay the weapon returns to its original layer once; a kinematic weapon waits.
        if (m_isCharCollide
            && Time.time - m_charCollideDelayStartTime > m_charCollideDelay
            && !rigidbody.isKinematic)
        {
            // Restores the layer captured in Awake and, for stuck weapons, re-enables the stuck
            // trigger's collider.
            m_isCharCollide = false;
            gameObject.layer = m_layer;

			if (type == WeaponType.WT_STUCK && stuckTrigger != null)
            {
                stuckTrigger.collider.enabled = true;
            }
        }

        if (isSetSliderTouch)
        {
            // Steering lasts at most 0.5 s after sliderTouch.beginTime, and after that gravity
            // returns.
            if (Time.time - m_sliderTouch.beginTime > 0.5f)
            {
                isSetSliderTouch = false;

                rigidbody.useGravity = true;
            }
            else if (Input.touchCount > sliderTouch.idTouch)
            {
                // idTouch indexes Input.touches, so it must stay below touchCount.
                if (Input.touches[sliderTouch.idTouch].phase == TouchPhase.Moved)
                {
                    rigidbody.useGravity = false;
                	
                    // The touch is projected using the camera-to-target z difference as depth, and
                    // pPos.z is then forced onto the target weapon's z.
                    Vector3 pPos = Camera.main.ScreenToWorldPoint(new Vector3(
																Input.touches[sliderTouch.idTouch].position.x, 
																Input.touches[sliderTouch.idTouch].position.y, 
																Camera.main.transform.position.z - Singleton<WeaponController>.Instance.targetWeapon.position.z)
																);
					
                    pPos.z = Singleton<WeaponController>.Instance.targetWeapon.position.z;

                    // Only the direction from the touch start matters, and the 80 acceleration
                    // ignores drag length. A drag from (0,0) to (3,4) gives dir (0.6,0.8) and
                    // acceleration (48,64).
                    Vector3 dir = (pPos - m_sliderTouch.beginPos).normalized;

                    rigidbody.AddForce(dir * 80, ForceMode.Acceleration);

                    if (m_behavior.IsSetDir())
                    {
                        m_behavior.UpdateForward(dir);
                    }
                }
                else
                {
                    // A touch in any phase other than Moved ends steering at once.
                    isSetSliderTouch = false;
                    rigidbody.useGravity = true;
                }
            }
        }
    }
	
    public void EarnMoney(float fold = 1)
    {
        // Convert.ToInt32 rounds halves to even. With m_money 5, a fold of 1.5 gives 7.5 and earns
        // 8, while a fold of 0.5 gives 2.5 and earns 2.
        int earn = Convert.ToInt32(m_money * fold);
        Singleton<MoneyBar>.Instance.AddMoney(earn, true);
    }

    public void CharCollisionDelay(float delay)
    {
        m_charCollideDelayStartTime = Time.time;
        m_charCollideDelay = delay;
        m_isCharCollide = true;
    }
	
    public Weapon InitWeapon(Vector3 pos, Vector3 dir, Vector3 increaseForce, bool isAddForce = true)
    {
        // InitBehavior runs on the Weapon returned by the behavior, not necessarily on this one.
        Weapon wpn = behavior.InitWeapon(pos, dir, increaseForce, isAddForce);
        wpn.InitBehavior();

        return wpn;
    }
	
    public void InitBehavior()
    {
        m_behavior = GetComponent<WeaponBehavior>();
        m_behavior.Init();
    }
	
    public void Destroy()
    {
        behavior.Destroy();
    }
	
    public void Shotting()
    {
        behavior.Shotting(transform.forward, Vector3.zero);
    }

    public void Shotting(Vector3 position, Vector3 direction)
    {
        // Direction is passed first and position second, matching the behavior's signature, with
        // sniper mode on.
        behavior.Shotting(direction, position, true);
    }
	
    public void Hide()
    {
        foreach (Renderer rend in renderers)
        {
            rend.enabled = false;
        }

        // Hiding also turns off collision and physics simulation, not only the renderers.
        collider.enabled = false;

        rigidbody.isKinematic = true;
    }
	
    public void MoveToJoint(Vector3 position)
    {
        //легенда. 2.9 скорость
        iTween.MoveTo(m_secondtJoint, iTween.Hash("position", position, "speed", 2.9f, "easetype", iTween.EaseType.linear));
    }
	
    public void AttachJoint(GameObject pickObject)
    {
        CharacterJoint joint = m_firstJoint.AddComponent<CharacterJoint>();
		
        joint.connectedBody = pickObject.rigidbody;
        // With a break force of 40 the link can tear under strain, and CheckBreakSecondJoint
        // watches for that.
        joint.breakForce = 40;
		
        m_jointToCharacter = joint;
		
        StartCoroutine(CheckBreakSecondJoint());
		
        if(type == WeaponType.WT_JOINT)
        {
            EventManager.NotifyCreatedJointsWeapon(this);
        }
    }
	
    private IEnumerator CheckBreakSecondJoint()
    {
        while (true)
        {
            // Polls every 0.5 s. Once the check below fires, joints on direct children are
            // destroyed, and 2.5 s later WeaponController removes this weapon.
            yield return new WaitForSeconds(.5f);
			
            CharacterJoint[] joints = m_firstJoint.GetComponents<CharacterJoint>();
			
            // Fires when one or no CharacterJoint is left on m_firstJoint. If only the joint added
            // by AttachJoint is present, it fires at the first poll.
            if (joints.Length <= 1)
            {
                int countChild = transform.childCount;

                for (int i = 0; i < countChild; ++i)
                {
                    Transform child = transform.GetChild(i);
                    Joint joint = child.GetComponent<Joint>();

                    if (joint != null)
                    {
                        Destroy(joint);
                    }
                }
				
                yield return new WaitForSeconds(2.5f);
				
                Singleton<WeaponController>.Instance.DestroyJoint(this);
                yield break;
            }
        }
    }
}
