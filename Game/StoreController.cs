/*
 * Slides the store panel open and closed with a TweenPosition and counts sessions in PlayerPrefs.
 * ShowStore opens the panel or only switches tabs, and HideStore plays the slide back and then
 * restores the resting position. Both notify the banner controller, the money bar and subscribers.
 * While open, the component is enabled so that Update can close the store on a touch release. Each
 * pause or quit counts as a new session and clears the money bar's earned amount.
 */
using System;
using UnityEngine;

public class StoreController : Singleton<StoreController>
{
    public delegate void OnShowStoreEvent();
    public delegate void OnCloseStoreEvent();
    public delegate void OnBoughtHeartEvent();

    /// <summary>
    /// Local x distance of the opening slide. A resting x of -300 ends at -15 with the default 285.
    /// </summary>
    public float increaseStoreTarget = 285;
    public GuiTabController firstTabController;
    public GuiTabController weaponTabController;
    public GameObject[] topButtons;
    public GuiBayButton.TypeWord typeWordCaption;
    public Vector3 scaleCaption = new Vector3(14.0f, 14.0f, 1);
    public Vector3 posCaption = new Vector3(0.0f, 49.89746f, 0);
    public Vector3 priceRelPosition;
    public Vector3 scalePrice = new Vector3(22.0f, 22.0f, 1);
	
    public OnShowStoreEvent OnShowStore;
    public OnCloseStoreEvent OnCloseStore;
    public OnBoughtHeartEvent OnBoughtHeart;
	
    public Color buttonPressedColor;
	
    /// <summary>
    /// Start, ShowStore and HideStore always set this and m_isHideStore to opposite values.
    /// </summary>
    private bool m_isShowStore;
    private TweenPosition m_storeTween;
    private bool m_isHideStore;
    private int m_numSession;
	
    public bool IsHideStore
    {
        get
        {
            return m_isHideStore;
        }
    }

    public int numSession
    {
        get
        {
            return m_numSession;
        }
    }

    // Use this for initialization
    private void Start()
    {
        m_storeTween = GetComponent<TweenPosition>();
        m_isShowStore = false;
        m_isHideStore = true;

        // Reads the persisted count, which is 0 before any session has been saved.
        m_numSession = PlayerPrefs.GetInt("numSession", 0);
    }
	
    private void OnApplicationQuit()
    {
        m_numSession++;
        PlayerPrefs.SetInt("numSession", m_numSession);

        Singleton<MoneyBar>.Instance.moneyEarned = 0; // для хака
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Every pause also counts as a session end, so one run can raise the count several times.
        if (pauseStatus)
        {
            m_numSession++;
            PlayerPrefs.SetInt("numSession", m_numSession);

            Singleton<MoneyBar>.Instance.moneyEarned = 0; // для хака
        }
    }

    public void ShowStore(string firstTabName = "", string weaponTabName = "")
    {
        // A call while the store is already open does not replay the slide and only switches to
        // the requested tabs.
        if (!m_isShowStore)
        {
            m_isShowStore = true;
            m_isHideStore = false;

            // The slide starts from the resting position, also when the hide slide still runs.
            Vector3 src = m_storeTween.enabled ? m_storeTween.from : transform.localPosition;
            // from stays the resting position, which HideStoreFinished puts back after closing.
            m_storeTween.from = src;

            src.x += increaseStoreTarget;
            m_storeTween.to = src;
            // Clearing the receiver keeps HideStoreFinished from firing when this opening slide
            // ends.
            m_storeTween.eventReceiver = null;

            // The banner is moved only while the BriefingController component is disabled.
            if (!Singleton<BriefingController>.Instance.enabled)
            {
                Singleton<MoceanController>.Instance.ShowWhenOpenStore();
            }

            Singleton<FlurryController>.Instance.OpenStore();

            m_storeTween.Play(true);
            // Enabling the component starts Update, which watches for the closing touch. HideStore
            // disables it again.
            enabled = true;

            //Show GTabsController
            if (firstTabName != String.Empty)
            {
                firstTabController.SelectTab(firstTabName);
            }

            if (weaponTabName != String.Empty)
            {
                weaponTabController.SelectTab(weaponTabName);
            }

            //Hide MoneyBar
            Singleton<MoneyBar>.Instance.ShowShopButton(false);

            if (OnShowStore != null)
                OnShowStore();

            if (GuiEventer.OnShowStore != null)
                GuiEventer.OnShowStore();
        }
        else
        {
            //переключение на ранее закрытый таб
            if (firstTabName != String.Empty)
            {
                firstTabController.SelectTab(firstTabName);
            }

            if (weaponTabName != String.Empty)
            {
                weaponTabController.SelectTab(weaponTabName);
            }
        }
    }
	
    public void HideStore(bool anim = true)
    {
        if (m_isShowStore)
        {
            m_isShowStore = false;
            m_isHideStore = true;

            enabled = false;

            if (!Singleton<BriefingController>.Instance.enabled)
            {
                Singleton<MoceanController>.Instance.ShowWhenCloseStore();
            }

            if (anim)
            {
                // The receiver is set only for the closing slide, so HideStoreFinished runs when
                // the reverse tween ends.
                m_storeTween.eventReceiver = gameObject;
                m_storeTween.callWhenFinished = "HideStoreFinished";
                m_storeTween.Play(false);
            }
            else
            {
                // Without animation the finish handler runs at once and puts the panel back.
                HideStoreFinished();
            }

            Singleton<MoneyBar>.Instance.ShowShopButton(true);

            if (OnCloseStore != null)
            {
                OnCloseStore();
            }
        }
    }

    private void HideStoreFinished()
    {
        transform.localPosition = m_storeTween.from;
    }

    public void SetEnabledStore(bool isEnabled)
    {
        if (isEnabled)
        {
            firstTabController.SetEnabledButtons(true);
            weaponTabController.SetEnabledButtons(true);
        }
        else
        {
            firstTabController.SetEnabledButtons(false);
            weaponTabController.SetEnabledButtons(false);
        }
    }

    public void SetEnableTopButtons(bool state)
    {
        foreach (GameObject obj in topButtons)
        {
            obj.SetActive(state);
        }
    }
	
	// Update is called once per frame
	private void Update()
	{
		bool isHide = false;
		if (Input.touchCount > 0)
		{
			if ( Input.touches[0].phase == TouchPhase.Ended)
			{
				isHide = true;
			}
		}
		
		// A release of the first touch closes an open store unless the input controller has focus
		// or the briefing has not yet happened.
		if ( isHide && !Singleton<InputController>.Instance.isFocus && Singleton<BriefingController>.Instance.wasBriefing && m_isShowStore )
		{
			HideStore();
		}
	}

    public void NotifyBoughtHeart()
    {
        if (OnBoughtHeart != null)
        {
            OnBoughtHeart();
        }
    }
}
