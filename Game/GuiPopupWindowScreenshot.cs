/*
 * Shows and hides a screenshot popup, which is this whole object, and closes it when another
 * popup, the mini-game panel or the store is shown. Opening hides the store, broadcasts
 * OnShowPopupWindow and closes the buy-money popup. Sharing schedules FacebookController's
 * PostImage one second later and then closes the window.
 */
using UnityEngine;

public class GuiPopupWindowScreenshot : MonoBehaviour 
{
	public GuiPopupWindowMiniGame popupWindowMiniGame;
    public GuiPopupBuyMoneyWindow popupWindowBuyMoney;

    public bool m_isUseDelay = true;   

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
        if (gameObject.activeSelf == false)
		{
			Singleton<StoreController>.Instance.HideStore(true);		
			gameObject.SetActive(true);
			
			if (GuiEventer.OnShowPopupWindow != null)
				GuiEventer.OnShowPopupWindow(gameObject);
            
            if (popupWindowBuyMoney.IsShowed)
                popupWindowBuyMoney.CloseWindow();
		}
	}
	
	public void CloseWindow()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}
    
    public void ShareScreenshot()
    {
        // MonoBehaviour.Invoke calls PostImage on the FacebookController by method name after 1
        // second.
        Singleton<FacebookController>.Instance.Invoke("PostImage", 1);
        CloseWindowWithDelay();
    }
	
	public void CloseWindowWithDelay()
	{
		// The game is unpaused only when the mini-game popup is not open, so it stays paused under
		// that popup.
		if (Singleton<GameController>.Instance.State == GameController.GameState.GS_PAUSE && popupWindowMiniGame.IsShowed == false)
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
