/*
 * Drives a shared popup whose WindowType picks which left button, right button and message widget
 * are visible. It does this by using the enum value as an index into those arrays. ShowWindow
 * closes the mini-game popup, disables the store, fires OnShowWindow and broadcasts
 * OnShowPopupWindow so other panels close. HideWindow re-enables the store and, during play, hides
 * after a short Invoke delay, after which OnCloseWindow fires. The right button acts on the stored
 * type, and for quit it schedules Application.Quit.
 */
using UnityEngine;

public class GuiPopupWindow : MonoBehaviour 
{
    public delegate void OnCloseWindowDelegate();
    public delegate void OnShowWindowDelegate();
	
	public enum WindowType
	{
		PWT_QUIT = 0,
		PWT_NEED_MONEY,
		PWT_MONEY,
        PWT_MESSAGE,
	}

	public GuiPopupWindowMiniGame popupWindowMiniGame;
	public UIImageButton[] leftButtons;
	public UIImageButton[] rightButtons;
	public UIWidget[] messageImages;
    public OnCloseWindowDelegate OnCloseWindow;
    public OnShowWindowDelegate OnShowWindow;
    [HideInInspector] public bool isShowInterstitialOnQuit = false;
	private WindowType m_windowType;
	private int m_previewIndex = 0;
	
	public WindowType Type
	{
		get {return m_windowType;}
	}	

	public bool IsShowed
	{
		get 
        { 
            if (gameObject.activeSelf)
                return true;
            else
                return false;
        }
	}
	
	void Awake()
	{
		m_previewIndex = 0;
		m_windowType = WindowType.PWT_QUIT;
        isShowInterstitialOnQuit = false;
	}

	void Start ()
    {
        // Moves the window to y = 0 in its parent's space and keeps its x and z.
        Vector3 pos = transform.localPosition;
        pos.y = 0;
        transform.localPosition = pos;
		GuiEventer.OnShwoMiniGamePanel += OnShwoMiniGamePanel;
        GuiEventer.OnShowStore += OnShwoMiniGamePanel;
		GuiEventer.OnShowPopupWindow += OnShowPopupWindow;
	}
	
	void OnDestroy()
	{
		GuiEventer.OnShwoMiniGamePanel -= OnShwoMiniGamePanel;
		GuiEventer.OnShowStore -= OnShwoMiniGamePanel;
		GuiEventer.OnShowPopupWindow -= OnShowPopupWindow;
	}
	
	void Update () 
	{
	}

	public void OnShwoMiniGamePanel()
	{	
		HideWindow();
	}
	
	private void OnShowPopupWindow(GameObject gameObject)
	{
		// Its own broadcast is ignored by comparing names, and HideWindow(false) hides at once
		// instead of waiting for a delay.
		if (gameObject.name != name)
		{
			HideWindow(false);
		}
	}
	
	public void ShowWindow(WindowType type, string message = "")
	{
		// Cancels any pending delayed Hide, so a hide requested just before reopening cannot close
		// the window that is being shown.
		CancelInvoke("Hide");
		gameObject.SetActive(true);

		// Enum values start at 0, so the type is also an array index: PWT_MESSAGE is 3 and selects
		// leftButtons[3], rightButtons[3] and messageImages[3].
		int t =  (int)type;

		if (popupWindowMiniGame.IsShowed)
		{
			popupWindowMiniGame.CloseWindow();
		}
		
		Singleton<StoreController>.Instance.SetEnabledStore(false);
		GameObject go = null;
		for (int i = 0; i < leftButtons.Length; ++i)
		{
			if (leftButtons[i] != null)
			{
				if (i == t)
				{					
					go = leftButtons[i].gameObject;
					leftButtons[i].gameObject.SetActive(true);
				}
                else
                {
                    // A button at another index is hidden unless it has the same name as the
                    // button already enabled, so one object placed at several indices is not
                    // switched off again. Example: leftButtons [A, B, A] with t = 0 shows A at 0,
                    // hides B, and keeps A at 2.
                    bool isModify = false;
                    if (go != null)
                    {
                        if (leftButtons[i].name != go.name)
                            isModify = true;
                    }
                    else
                        isModify = true;

                    if (isModify)
					    leftButtons[i].gameObject.SetActive(false);
                }
			}
		}
		
		for (int i = 0; i < rightButtons.Length; ++i)
		{
			if (rightButtons[i] != null)
			{
				if (i == t)
				{					
					go = rightButtons[i].gameObject;
					rightButtons[i].gameObject.SetActive(true);
				}
                else
                {
                    // go still holds the left button picked above until index t is reached here,
                    // so right buttons before t are compared against that left button's name.
                    bool isModify = false;
                    if (go != null)
                    {
                        if (rightButtons[i].name != go.name)
                            isModify = true;
                    }
                    else
                        isModify = true;
                    
                    if (isModify)
					    rightButtons[i].gameObject.SetActive(false);
                }
			}
		}

		for (int i = 0; i < messageImages.Length; ++i)
		{
			if (messageImages[i] != null)
			{
				if (i == t)
				{
					messageImages[i].gameObject.SetActive(true);

                    if (type == WindowType.PWT_MESSAGE)
                    {
                        // The text is set by treating the widget as a UILabel, so the entry at
                        // index PWT_MESSAGE must be a UILabel.
                        UILabel label = messageImages[i] as UILabel;
                        label.text = message;
                    }
				}
				else
					messageImages[i].gameObject.SetActive(false);
			}
		}

        if (OnShowWindow != null)
            OnShowWindow();
		
		if (GuiEventer.OnShowPopupWindow != null)
			GuiEventer.OnShowPopupWindow(gameObject);
		   
		// The type is stored only after the events fire, so handlers that read Type during those
		// events still see the previous type.
		m_windowType = type;

		switch(type)
		{
			case WindowType.PWT_NEED_MONEY:
			break;
			
			case WindowType.PWT_QUIT:
			{
                // Opening the quit popup reports the store's session count and the money earned to
                // FlurryController.
                Singleton<FlurryController>.Instance.EarnedMoney(Singleton<StoreController>.Instance.numSession, Singleton<MoneyBar>.Instance.moneyEarned);
			}
			break;
		}		
	}
	
	public void HideWindow(bool isDelay = true)
	{		
		// The hide is delayed only while the state is GS_PLAY. The store is re-enabled right away
		// in both cases, even while a delayed hide is still pending.
		if (isDelay && Singleton<GameController>.Instance.State == GameController.GameState.GS_PLAY)
			Invoke("Hide", 0.05f);
		else
			Hide();
		
		Singleton<StoreController>.Instance.SetEnabledStore(true);
	}
	
	private void Hide()
	{
		gameObject.SetActive(false);
        // Every hide clears the interstitial flag that UpdateShowQuit sets.
        isShowInterstitialOnQuit = false;
        if (OnCloseWindow != null)
            OnCloseWindow();
	}

	public void OnPushedClose()
	{
		HideWindow(true);
	}

    public void OnPushedLeftButton()
    {
        HideWindow(true);
    }
	
	public void OnPushedRightButton()
	{
		switch(m_windowType)
		{			
			case WindowType.PWT_NEED_MONEY:
			{
				Singleton<StoreController>.Instance.ShowStore("MoneyButton", string.Empty);
				HideWindow();
			}
			break;
			
			case WindowType.PWT_QUIT:
			{
                HideWindow();
                // Quit runs 0.08 s later, which is after the 0.05 s delayed hide used during play.
                Invoke("Quit", 0.08f);
                enabled = true;
			}
			break;

            case WindowType.PWT_MONEY:
            {
                HideWindow();
            }
            break;
            
			case WindowType.PWT_MESSAGE:
			{
				HideWindow();
			}
			break;
		}
	}
	
	/// <summary>
	/// With ads enabled, the quit window opens only if ChartboostController.UpdateQuit returns
	/// true, but the interstitial flag is set either way. Without ads, the quit window always
	/// opens.
	/// </summary>
	public void UpdateShowQuit()
    {
        if (Singleton<SaveController>.Instance.IsEnableAds)
        {
            bool isShow = Singleton<ChartboostController>.Instance.UpdateQuit();
            if (isShow)
                ShowWindow(WindowType.PWT_QUIT);

            isShowInterstitialOnQuit = true;
        }
        else
        {
            ShowWindow(WindowType.PWT_QUIT);
        }
	}
	
	private void Quit()
	{
		Application.Quit();
	}
}
