/*
 * Shows and hides a popup panel held in the first child of this object, and keeps it from
 * overlapping other GUI panels through GuiEventer. Opening hides the store and broadcasts
 * OnShowPopupWindow. A broadcast from a differently named object, the mini-game panel event or the
 * store event closes it.
 */
using UnityEngine;

public class GuiPopupBuyMoneyWindow : MonoBehaviour 
{
	private GameObject m_root;
	public bool m_isUseDelay = true;  

	public bool IsShowed
	{
		get {
			return m_root.activeSelf;
		}
	}
	
	void Awake () 
	{
		// The panel is the first child rather than this object, so the component stays active and
		// keeps handling events while the panel is hidden.
		m_root = transform.GetChild(0).gameObject;
	}

	void Start ()
    {
		GuiEventer.OnShowPopupWindow += OnShowPopupWindow;
        GuiEventer.OnShwoMiniGamePanel += OnShowMiniGamePanel;
        GuiEventer.OnShowStore += OnShowStore;
	}

	void OnDestroy()
	{
		GuiEventer.OnShowPopupWindow -= OnShowPopupWindow;
		GuiEventer.OnShwoMiniGamePanel -= OnShowMiniGamePanel;
		GuiEventer.OnShowStore -= OnShowStore;
	}
	
	public void ShowWindow() 
	{
		if (m_root.activeSelf == false)
		{
			Singleton<StoreController>.Instance.HideStore(true);		
			m_root.SetActive(true);
			
			if (GuiEventer.OnShowPopupWindow != null)
				GuiEventer.OnShowPopupWindow(gameObject);
		}
	}
	
	public void CloseWindow()
	{
		if (m_root.activeSelf)
		{
			m_root.SetActive(false);
		}
	}
	
	public void CloseWindowWithDelay()
	{
		// Closing unpauses the game before the panel goes away, whether or not the close is
		// delayed.
		if (Singleton<GameController>.Instance.State == GameController.GameState.GS_PAUSE)
		{
			Singleton<GameController>.Instance.SetState(GameController.GameState.GS_PLAY);
		}

		if (m_isUseDelay)
		    Invoke("CloseWindow", 0.1f);
		else
			CloseWindow();
	}
	
	private void OnShowPopupWindow(GameObject gameObject)
	{
		if (gameObject.name != name)
		{
			CloseWindow();
		}
	}
	
	private void OnShowMiniGamePanel()
	{
		CloseWindow();
	}
	
	private void OnShowStore()
	{
		CloseWindow();
	}
}
