/*
 * Turns finger gestures into game actions: a touch can drag the ragdoll character, fire the
 * current shooting weapon or place a new weapon, and two fingers pressed on empty space switch to
 * camera control, where two-finger drags turn the camera and pinches move it. Two 15-slot tables,
 * one for ragdoll and one for shooting, hold each finger's prepare, active and used flags.
 * OnFingerDown advances them in the begin phase and in every later phase, and OnFingerUp turns a
 * release into weapon placement and then clears that finger. Touches that start on UI are skipped
 * by raycasting from the UI camera. The escape key closes whatever is topmost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputController : Singleton<InputController> {

    public GuiPopupWindow guiPopupWindow;
    public GuiPopupWindowMiniGame guiPopupWindowMiniGame;
    public GuiPopupBuyMoneyWindow guiPopupBuyMoneyWindow;

    public GameObject m_inputRecognizers;

    /// <summary>
    /// When true, a tap that hits the ragdoll in OnFingerUp creates no attached weapon; taps and
    /// swipes that miss the ragdoll are not affected.
    /// </summary>
    public bool m_isNotCreateNewWeapon;

    /// <summary>
    /// Last result of the UI raycast. While m_isFocusUpdate is true, isFocus returns this value
    /// instead of raycasting again; LateUpdate clears m_isFocusUpdate at the end of each frame.
    /// </summary>
    bool m_isFocus;

    bool m_isFocusUpdate;

    /// <summary>
    /// The getter runs IsFocus again on each read unless m_isFocusUpdate is set, so a value given
    /// to the setter lasts only while that flag is true.
    /// </summary>
    public bool isFocus
    {
        get
        {
            if (!m_isFocusUpdate)
            {
                m_isFocus = IsFocus();
            }
            return m_isFocus;
        }
        set { m_isFocus = value; }
    }

    bool m_isRagdollControlEnabled = true;

    public bool isRagdollControlEnabled
    {
        get
        {
            return m_isRagdollControlEnabled;
        }
        // Disabling clears all three flags on every ragdoll finger, so no finger keeps dragging.
        // This setter does not call RemoveRagdollJoint.
        set
        {
            m_isRagdollControlEnabled = value;

            if (!m_isRagdollControlEnabled)
            {
                for (int i = 0; i < m_ragdollFingerInfoList.Length; ++i)
                {
                    m_ragdollFingerInfoList[i].m_isFingerPrepare = false;
                    m_ragdollFingerInfoList[i].m_isFingerActive = false;
                    m_ragdollFingerInfoList[i].m_isUsedFinger = false;
                }
            }
        }
    }

    bool m_isWeaponControlEnabled = true;

    public bool isWeaponControlEnabled
    {
        get
        {
            return m_isWeaponControlEnabled;
        }
        set
        {
            m_isWeaponControlEnabled = value;

            // OnChangedMiniGame switches the same GameObject, so whichever of the two runs last
            // decides its state.
            m_inputRecognizers.SetActive(m_isWeaponControlEnabled);
        }
    }

    Camera m_uiCamera;

    /// <summary>
    /// Per-touch record. SetTouchInfo and SetTouchInfoSlide write it into m_touches, and
    /// IsTouchInfoContains reads it from m_flyWeaponTouches.
    /// </summary>
    public struct TouchInfo
    {
        public int index;     /// index in array
        public Vector3 beganPos;  /// position where began touch
        public float beganTime; /// time of began touch
        public bool isSlide;  /// is touch active in slide mode

        public int fingerId;

        public bool isRagdoll;
        public bool isShotWeapon;

        public float time;
        public Vector3 pos;  /// new position
    }

    /// <summary>
    /// Indexed directly by the caller's index, so valid indices are 0 to 24.
    /// </summary>
    TouchInfo[] m_touches = new TouchInfo[25];

    /// <summary>
    /// Prepare means the finger began on a target and may still turn into a drag or a shot. Active
    /// means the drag or shot is running. Used means the finger has already dragged the ragdoll, so
    /// OnFingerUp does not treat its release as a tap that places a weapon.
    /// </summary>
    public struct FingerInfo
    {
        public bool m_isFingerPrepare;
        public bool m_isFingerActive;
        public bool m_isUsedFinger;

        public Vector3 m_beginPosition;
        public Vector3 m_currPosition;

        public int m_fingerIndex;
    }

    List<int> m_ragdolDragTouches = new List<int>();
    List<int> m_shotWeaponTouches = new List<int>();

    List<TouchInfo> m_flyWeaponTouches = new List<TouchInfo>();

    List<TouchInfo> m_touchInfoList = new List<TouchInfo>();

    Character m_character;

    WeaponController m_weaponController;

    [HideInInspector]
    public bool m_isShotWeaponInit;

    /// <summary>
    /// Ignores the argument and reads the current character from the change controller.
    /// </summary>
    void OnChangedCharacter(Character character)
    {
        m_character = CharacterChangeController.Instance.CurrentCharacter;
    }

    /// <summary>
    /// An empty message re-enables the gesture recognizers; any other message turns them off.
    /// </summary>
    void OnChangedMiniGame(string message)
    {
        if (message == string.Empty)
        {
            m_inputRecognizers.SetActive(true);
        }
        else
        {
            m_inputRecognizers.SetActive(false);
        }
    }

    List<int> m_indexRemoveList = new List<int>();

    /// <summary>
    /// The three indices start at -1, meaning no finger. They are set here rather than in Start, so
    /// they are ready before the first finger event can reach OnFingerDown.
    /// </summary>
    void Awake()
    {
        for (int i = 0; i < m_ragdollFingerInfoList.Length; ++i)
        {
            m_ragdollFingerInfoList[i] = new FingerInfo();
        }

        for (int i = 0; i < m_shotWeaponFingerInfoList.Length; ++i)
        {
            m_shotWeaponFingerInfoList[i] = new FingerInfo();
        }

        EventManager.OnChangedMiniGame += OnChangedMiniGame;

        m_pressEmptyAreaOneFingerIndex = -1;
        m_pressEmptyAreaTwoFingerIndex = -1;
        m_shootingWeaponFingerIndex = -1;
    }

	// Use this for initialization
	void Start () {

        // Read once here; OnChangedCharacter keeps it current after that.
        m_character = CharacterChangeController.Instance.CurrentCharacter;
        CharacterChangeController.OnChangedCharacterEvent += OnChangedCharacter;

        m_uiCamera = UICamera.FindCameraForLayer(16).camera;

        m_weaponController = WeaponController.Instance;

        for (int i = 0; i < m_touches.Length; ++i)
        {
            m_touches[i] = new TouchInfo();
        }

        m_isShotWeaponInit = false;

        // -1 marks that no touch holds the slot.
        m_weaponTouchIndex = -1;
        m_slapTouchIndex = -1;
        m_rabdolDragTouchIndex = -1;
	}

    void OnDestroy()
    {
        EventManager.OnChangedMiniGame -= OnChangedMiniGame;
        CharacterChangeController.OnChangedCharacterEvent -= OnChangedCharacter;
    }

    int m_slapTouchIndex;

    int m_weaponTouchIndex;

    int m_rabdolDragTouchIndex;

    bool m_weaponTouchActive;

    Vector3 m_weaponTouchBeganPos;
    float m_weaponTouchBeganTime;

    bool m_isOverDistFlyWeapon;

    bool m_isInitWeapon;

    bool m_isShotWeaponActive;

    float deltaPosMagn;

    int fingerId;

    bool m_isUseShootingWeapon;
    /// <summary>
    /// Together these allow only one finger to fire at a time; the index is -1 while no finger is
    /// firing.
    /// </summary>
    int m_shootingWeaponFingerIndex;

    // Update is called once per frame
	void Update () {

        // Escape does nothing until the briefing has run. After that it closes the main popup
        // first; if that is hidden it closes the mini-game and buy-money windows, both in one
        // press if both are shown; failing that it hides the store, and otherwise it shows the
        // quit prompt.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Singleton<BriefingController>.Instance.wasBriefing)
            {
                if (guiPopupWindow.gameObject.activeInHierarchy)
                {
                    guiPopupWindow.OnPushedClose();
                }
                else if (guiPopupWindowMiniGame.IsShowed || guiPopupBuyMoneyWindow.IsShowed)
                {
                    // The mini-game window closes only if it accepts the escape key; the buy-money
                    // window closes in the same press regardless.
                    if (guiPopupWindowMiniGame.IsShowed && guiPopupWindowMiniGame.isEscapeKeyResponds)
                    {
                        guiPopupWindowMiniGame.CloseWindow();
                    }

                    if (guiPopupBuyMoneyWindow.IsShowed)
                    {
                        guiPopupBuyMoneyWindow.CloseWindow();
                    }
                }
                else if (!StoreController.Instance.IsHideStore)
                {
                    StoreController.Instance.HideStore(true);
                }
                else
                {
                    guiPopupWindow.UpdateShowQuit();
                }
            }
        }
	}

    void LateUpdate()
    {
        m_isFocusUpdate = false;
    }

    /// <summary>
    /// Only the first touch is tested, and with no touches the result is false. Any collider on a
    /// layer that the UI camera renders, within 1000 units of the ray, counts as UI.
    /// </summary>
    public bool IsFocus()
    {
        bool isFocus = false;

        Vector3 touchPos = Vector3.zero;

        bool isPressed = false;

        if (Input.touchCount > 0)
        {
            isPressed = true;
            touchPos = Input.touches[0].position;
        }

        if (isPressed)
        {
            Ray _Ray = m_uiCamera.ScreenPointToRay(touchPos);
            bool _IsHit = Physics.Raycast(_Ray, 1000.0f, m_uiCamera.cullingMask);
            if (_IsHit)
            {
                isFocus = true;
            }
        }

        return isFocus;
    }

    /// <summary>
    /// Same UI test for any screen position; the finger handlers use it to ignore touches that
    /// start on UI.
    /// </summary>
    public bool IsFocus(Vector3 position)
    {
        Ray _Ray = m_uiCamera.ScreenPointToRay(position);
        return Physics.Raycast(_Ray, 1000.0f, m_uiCamera.cullingMask);
    }

    /// <summary>
    /// Finds the current touch whose fingerId equals index. If there is none, touch stays a default
    /// Touch and the result is false.
    /// </summary>
    public bool GetTouchByFinger(int index, out Touch touch)
    {
        bool result = false;

        touch = new Touch();

        foreach (Touch t in Input.touches)
        {
            if (t.fingerId == index)
            {
                touch = t;
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Only the first entry with a matching index is checked; its isSlide flag is returned, and the
    /// result is false when no entry matches.
    /// </summary>
    public bool IsTouchInfoContains(int index)
    {
        foreach (TouchInfo touchInfo in m_flyWeaponTouches)
        {
            if (touchInfo.index == index)
            {
                if (touchInfo.isSlide)
                {
                    return true;
                }

                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Copies the struct out of the slot, changes position, time and slide flag, and writes the
    /// copy back.
    /// </summary>
    public void SetTouchInfo(int index, Vector3 position, float time, bool isSlide)
    {
        TouchInfo info = m_touches[index];
        info.pos = position;
        info.time = time;
        info.isSlide = isSlide;

        m_touches[index] = info;
    }

    public void SetTouchInfoSlide(int index, bool isSlide)
    {
        TouchInfo info = m_touches[index];
        info.isSlide = isSlide;

        m_touches[index] = info;
    }

    /// <summary>
    /// Indexed by the gesture library's finger index, so finger indices must stay below 15.
    /// </summary>
    FingerInfo[] m_ragdollFingerInfoList = new FingerInfo[15];
    FingerInfo[] m_shotWeaponFingerInfoList = new FingerInfo[15];

    /// <summary>
    /// In camera control, each event stops this finger's shot and releases every ragdoll drag. In
    /// the begin phase a touch that starts on UI does nothing. A touch on the ragdoll, with ragdoll
    /// control on, prepares a drag, and in sniper mode with a shooting weapon it also prepares a
    /// shot. A touch on empty space claims an empty-area slot and prepares a shot, unless it is the
    /// second such finger. Later phases drive drags and shots.
    /// </summary>
    void OnFingerDown(FingerDownEvent e)
    {
        if (!m_cameraControlState)
        {
            if (e.Finger.Phase == FingerGestures.FingerPhase.Begin)
            {
                // Clears any leftover prepare flag from an earlier press with the same finger
                // index before the new press decides.
                m_shotWeaponFingerInfoList[e.Finger.Index].m_isFingerPrepare = false;

                if (!IsFocus(e.Position))
                {
                    if (m_character.PickRagdoll(e.Position) && m_isRagdollControlEnabled)
                    {
                        m_ragdollFingerInfoList[e.Finger.Index].m_isFingerPrepare = true;

                        if (m_weaponController.m_isSniperMode)
                        {
                            if (m_weaponController.IsShotingCurrentWeapon)
                            {
                                m_shotWeaponFingerInfoList[e.Finger.Index].m_isFingerPrepare = true;
                            }
                        }
                    }
                    else
                    {
                        // Example: finger 0 on empty space takes slot one; finger 1 takes slot two
                        // and turns camera control on. A third finger takes no slot, and camera
                        // control stays on.
                        if (m_pressEmptyAreaOneFingerIndex == -1)
                        {
                            m_pressEmptyAreaOneFingerIndex = e.Finger.Index;
                        }
                        else if (m_pressEmptyAreaTwoFingerIndex == -1)
                        {
                            m_pressEmptyAreaTwoFingerIndex = e.Finger.Index;
                            m_cameraControlState = true;
                        }

                        if (!m_cameraControlState)
                        {
                            if (m_weaponController.IsShotingCurrentWeapon)
                            {
                                m_shotWeaponFingerInfoList[e.Finger.Index].m_isFingerPrepare = true;
                            }
                        }
                        else
                        {
                            // Camera control takes over, so the finger that is currently firing is
                            // stopped.
                            if (m_isUseShootingWeapon)
                            {
                                DeactivateFingerShooting(m_shootingWeaponFingerIndex);
                            }
                        }
                        
                    }
                }
            }
            else
            {
                // A dragging finger moves the drag. When UpdateDragRagdoll returns false the drag
                // ends and the joint is removed. The finger is marked used, so its release will
                // not place a weapon.
                if (m_ragdollFingerInfoList[e.Finger.Index].m_isFingerActive)
                {
                    if (!m_character.UpdateDragRagdoll(e.Finger.Position, e.Finger.Index))
                    {
                        
                        m_ragdollFingerInfoList[e.Finger.Index].m_isFingerPrepare = false;
                        m_ragdollFingerInfoList[e.Finger.Index].m_isFingerActive = false;
                        
                        m_ragdollFingerInfoList[e.Finger.Index].m_isUsedFinger = true;

                        m_character.RemoveRagdollJoint(e.Finger.Index, true);
                    }
                }
                else
                {
                    // While the camera follows a weapon, a prepared drag is dropped. Otherwise it
                    // becomes active only after the finger moves more than 20 screen units from
                    // its start. Example: from (100,100), a finger at (115,110) is about 18 away
                    // and stays prepared, while one at (115,115) is about 21.2 away and starts the
                    // drag.
                    if (m_ragdollFingerInfoList[e.Finger.Index].m_isFingerPrepare)
                    {
                        if (CameraController.Instance.IsFollowWeapon)
                        {
                            DeactivateFingerRagdoll(e.Finger.Index);
                        }
                        else
                        {
                            float dist = Vector3.Distance(e.Finger.StartPosition, e.Finger.Position);
                            if (dist > 20.0f)
                            {
                                m_ragdollFingerInfoList[e.Finger.Index].m_isFingerActive = true;

                                m_ragdollFingerInfoList[e.Finger.Index].m_isUsedFinger = true;

                                // Picks at the start position. On success the character enters the
                                // drag state if it is not already in it. On failure only the
                                // prepare flag is cleared.
                                if (m_character.UpdatePickRagdoll(e.Finger.StartPosition, e.Finger.Index))
                                {
                                    if (m_character.charState != Character.CharState.CS_RAGDOLL_DRAG)
                                    {
                                        m_character.SetState(Character.CharState.CS_RAGDOLL_DRAG, e.Finger.Index);
                                    }
                                }
                                else
                                {
                                    m_ragdollFingerInfoList[e.Finger.Index].m_isFingerPrepare = false;
                                }

                                // Once a drag starts, this finger can no longer fire, and a shot
                                // it already started is stopped.
                                m_shotWeaponFingerInfoList[e.Finger.Index].m_isFingerPrepare = false;
                                if (m_shotWeaponFingerInfoList[e.Finger.Index].m_isFingerActive)
                                {
                                    DeactivateFingerShooting(e.Finger.Index);
                                }
                            }
                        }
                    }

                    // A firing finger updates the shot with false on every event. A prepared
                    // finger starts firing, with true, once it has been held more than 0.05 s, but
                    // only if no other finger is firing. Example: a press that began 0.03 s ago
                    // waits; at 0.06 s it fires.
                    if (m_shotWeaponFingerInfoList[e.Finger.Index].m_isFingerActive)
                    {
                        m_weaponController.ShotWeaponUpdate(e.Position, false);
                    }
                    else if (m_shotWeaponFingerInfoList[e.Finger.Index].m_isFingerPrepare && 
                        !m_isUseShootingWeapon && 
                        Time.time - e.Finger.StarTime > 0.05f)
                    {
                        m_shotWeaponFingerInfoList[e.Finger.Index].m_isFingerActive = true;
                        m_weaponController.ShotWeaponUpdate(e.Position, true);
                        m_isUseShootingWeapon = true;
                        m_shootingWeaponFingerIndex = e.Finger.Index;
                    }
                }
            }
        }
        else
        {
            // Camera control cancels this finger's shot and every ragdoll drag on each event.
            if (m_shotWeaponFingerInfoList[e.Finger.Index].m_isFingerActive)
            {
                DeactivateFingerShooting(e.Finger.Index);
            }

            DeactivateAllFingersRagdoll();

            
        }
    }
    
    int m_pressEmptyAreaOneFingerIndex;
    int m_pressEmptyAreaTwoFingerIndex;

    bool m_cameraControlState;

    /// <summary>
    /// A release places a weapon only when camera control is off, the current weapon does not
    /// shoot, the press began outside UI and the finger never dragged the ragdoll. After that the
    /// finger's empty-area slot is freed; camera control ends only once both slots are free. This
    /// finger's ragdoll and shooting state are then reset in every case.
    /// </summary>
    void OnFingerUp(FingerUpEvent e)
    {
        if (!m_cameraControlState)
        {
            if (!m_weaponController.IsShotingCurrentWeapon)
            {
                if (!IsFocus(e.Finger.StartPosition))
                {
                    if (!m_ragdollFingerInfoList[e.Finger.Index].m_isUsedFinger)
                    {
                        RaycastHit _RaycastHit;
                        bool isHit = m_character.PickRagdoll(e.Finger.StartPosition, out _RaycastHit, false);

                        if (!isHit)
                        {
                            // Example: from (50,50) to (60,60) is about 14.1, so the weapon goes
                            // at the release point with no target; to (62,60) is about 15.6, so it
                            // is placed from the start and end positions as a swipe.
                            float dist = Vector3.Distance(e.Finger.StartPosition, e.Finger.Position);
                            if (dist > 15.0f)
                            {
                                m_weaponController.InitWeapon(e.Finger.Position, e.Finger.StartPosition);
                            }
                            else
                            {
                                m_weaponController.InitWeapon(e.Position, null, Vector3.zero);
                            }
                        }
                        else
                        {
                            // A hit on the ragdoll places a weapon attached to the hit collider at
                            // the hit point, but only in sniper mode or with a joint weapon.
                            if (!m_isNotCreateNewWeapon)
                            {
                                if (m_weaponController.m_isSniperMode || m_weaponController.IsJointCurrentWeapon)
                                {
                                    m_weaponController.InitWeapon(e.Position, _RaycastHit.collider.gameObject, _RaycastHit.point);
                                }
                            }
                        }
                    }
                }
            }
        }

        // The else-if frees at most one slot, since a finger claims at most one in OnFingerDown.
        if (m_pressEmptyAreaOneFingerIndex == e.Finger.Index)
        {
            m_pressEmptyAreaOneFingerIndex = -1;
        }
        else if (m_pressEmptyAreaTwoFingerIndex == e.Finger.Index)
        {
            m_pressEmptyAreaTwoFingerIndex = -1;
        }

        if (m_pressEmptyAreaOneFingerIndex == -1 && m_pressEmptyAreaTwoFingerIndex == -1)
        {
            m_cameraControlState = false;
        }

        DeactivateFingerRagdoll(e.Finger.Index);
        DeactivateFingerShooting(e.Finger.Index);
    }

    /// <summary>
    /// Can be called for a finger that is not firing; then it only clears the prepare flag. If the
    /// finger was firing, it frees the single shooting slot and turns the weapon's shot off.
    /// </summary>
    void DeactivateFingerShooting(int index)
    {
        m_shotWeaponFingerInfoList[index].m_isFingerPrepare = false;

        if (m_shotWeaponFingerInfoList[index].m_isFingerActive)
        {
            m_isUseShootingWeapon = false;
            m_shotWeaponFingerInfoList[index].m_isFingerActive = false;
            m_weaponController.ShotWeaponSetActive(false);

            m_shootingWeaponFingerIndex = -1;
        }
    }

    /// <summary>
    /// The joint is removed only if this finger was actually dragging.
    /// </summary>
    void DeactivateFingerRagdoll(int index)
    {
        m_ragdollFingerInfoList[index].m_isFingerPrepare = false;
        m_ragdollFingerInfoList[index].m_isUsedFinger = false;

        if (m_ragdollFingerInfoList[index].m_isFingerActive)
        {
            m_ragdollFingerInfoList[index].m_isFingerActive = false;

            m_character.RemoveRagdollJoint(index, true);
        }
    }

    /// <summary>
    /// Resets every ragdoll slot the same way DeactivateFingerRagdoll resets one; it is public so
    /// other code can drop all drags at once.
    /// </summary>
    public void DeactivateAllFingersRagdoll()
    {
        for (int i = 0; i < m_ragdollFingerInfoList.Length; ++i)
        {
            m_ragdollFingerInfoList[i].m_isFingerPrepare = false;
            m_ragdollFingerInfoList[i].m_isUsedFinger = false;

            if (m_ragdollFingerInfoList[i].m_isFingerActive)
            {
                m_ragdollFingerInfoList[i].m_isFingerActive = false;

                m_character.RemoveRagdollJoint(i, true);
            }
        }
    }

    /// <summary>
    /// The camera turns only while it is not following a weapon and no ragdoll is being dragged.
    /// The drag must move more than 0.1 vertically, and the two fingers' vertical deltas must
    /// differ by less than 5, so they move together. Example: DeltaMove.y of 10 turns by 0.3.
    /// </summary>
    void OnTwoFingersDrag(DragGesture dragGesture)
    {
        if (CameraController.Instance.IsFollowWeapon == false && m_character.charState != Character.CharState.CS_RAGDOLL_DRAG)
        {
            if (Mathf.Abs(dragGesture.DeltaMove.y) > 0.1f)
            {
                float val = Mathf.Abs(dragGesture.Fingers[0].DeltaPosition.y - dragGesture.Fingers[1].DeltaPosition.y);
                if (val < 5.0f)
                {
                    CameraController.Instance.Turn(dragGesture.DeltaMove.y * 0.03f);
                }
            }
        }
    }

    /// <summary>
    /// Pinch delta is scaled by -0.008 along the camera's z axis; a delta of 50 moves -0.4.
    /// </summary>
    void OnPinch(PinchGesture pinchGesture)
    {
        if (CameraController.Instance.IsFollowWeapon == false && m_character.charState != Character.CharState.CS_RAGDOLL_DRAG)
        {
            CameraController.Instance.Move(new Vector3(0, 0, pinchGesture.Delta * 0.008f * -1.0f));
        }
    }

    void ResetCameraControl()
    {
    }

}
