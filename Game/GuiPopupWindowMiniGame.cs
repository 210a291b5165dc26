/*
 * Manages a popup that shows one named sub-panel, looked up from paired typeWindowNames and
 * associatedObject entries, together with the basicObjects and this object's collider. Start
 * builds the name-to-object map, does a full close so every part starts hidden, and subscribes to
 * GuiEventer. Showing hides the main popup and broadcasts OnShowPopupWindow. Other popups, the
 * mini-game panel event and the store event close it. ShowWindowStart records a game type that
 * OnPushedPlay later applies.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiPopupWindowMiniGame : MonoBehaviour 
{
    public delegate void OnCloseWindowDelegate();
    public delegate void OnShowWindowDelegate();

    public GuiPopupWindow guiPopupWindow = null;
	public GameObject[] basicObjects = null;
	public GameObject closeButton = null;
	public string[] typeWindowNames;
	public GameObject[] associatedObject;
	public bool[] showCloseButton;
    public OnCloseWindowDelegate OnCloseWindow;
    public OnShowWindowDelegate OnShowWindow;

    [HideInInspector] public bool isEscapeKeyResponds = true;
    [HideInInspector] public bool isUseDelay = true;
	
	private GameObject m_currentGameObject = null;
	private int m_currentIndex;
	private string m_currentWindowName = null;
	private bool m_isShowed = false;
	/// <summary>
	/// Filled in Start from the two arrays by index, so they must line up, and a repeated name
	/// makes Add throw.
	/// </summary>
	private Dictionary<string, GameObject> m_typeObject = new Dictionary<string, GameObject>();
	private GameController.GameType m_gameType; 
	
	public bool IsShowed
	{
		get {return m_isShowed;}
	}
	
	public string currentWindowName
	{
		get { return m_currentWindowName; }
	}

	void Start () 
	{
		m_currentGameObject = null;
		for (int i = 0; i < typeWindowNames.Length; ++i)
		{						
			m_typeObject.Add(typeWindowNames[i], associatedObject[i]);
		}
		
		m_isShowed = true;
		CloseWindow();
		GuiEventer.OnShwoMiniGamePanel += OnShwoMiniGamePanel;
        GuiEventer.OnShowPopupWindow += OnShowPopupWindow;
		GuiEventer.OnShowStore += OnShwoMiniGamePanel;
	}
	
	void OnDestroy()
	{
		GuiEventer.OnShwoMiniGamePanel -= OnShwoMiniGamePanel;
		GuiEventer.OnShowPopupWindow -= OnShowPopupWindow;
		GuiEventer.OnShowStore -= OnShwoMiniGamePanel;
	}
	
	void Update () 
	{	
	}

	public void OnShwoMiniGamePanel()
	{		
		CloseWindow();
	}	
	
	public void OnShowPopupWindow(GameObject gameObject)
	{
        // It reacts only while open, and it ignores its own broadcast by comparing names.
        if (IsShowed && gameObject.name != name)
		    CloseWindow();
	}
	
	public void CloseWindow()
	{
		foreach(GameObject go in basicObjects)
			go.SetActive(false);
		
		m_isShowed = false;
		// The collider is off while closed, so it stops catching input.
		collider.enabled = false;
		if (m_currentGameObject != null)
		{
			m_currentGameObject.SetActive(false);
			// SetActiveRecursively also sets each child's own active flag, so children that were
			// toggled one by one still end up hidden.
			m_currentGameObject.SetActiveRecursively(false);
			m_currentGameObject = null;
		}
		
		foreach(GameObject go in basicObjects)
		{
			go.SetActive(false);
			go.SetActiveRecursively(false);
		}
		
		foreach(GameObject go in associatedObject)
		{
			go.SetActive(false);
			go.SetActiveRecursively(false);
		}
		
        // OnCloseWindow fires before the name is cleared, so handlers can still read
        // currentWindowName.
        if (OnCloseWindow != null)
            OnCloseWindow();

		m_currentWindowName = string.Empty;
	}
    
    public void CloseWindowWithoutEvents()
    {
        // Does the same teardown as CloseWindow but never calls OnCloseWindow.
        foreach(GameObject go in basicObjects)
			go.SetActive(false);
		
		m_isShowed = false;
		collider.enabled = false;
		if (m_currentGameObject != null)
		{
			m_currentGameObject.SetActive(false);
			m_currentGameObject.SetActiveRecursively(false);
			m_currentGameObject = null;
		}
		
		foreach(GameObject go in basicObjects)
		{
			go.SetActive(false);
			go.SetActiveRecursively(false);
		}
	    
        foreach(GameObject go in associatedObject)
		{
			go.SetActive(false);
			go.SetActiveRecursively(false);
		}

        m_currentWindowName = string.Empty;       
    }
	
	public void CloseWindowWithDelay()
	{
		if (Singleton<GameController>.Instance.State == GameController.GameState.GS_PAUSE)
		{
			Singleton<GameController>.Instance.SetState(GameController.GameState.GS_PLAY);
		}
        
        if (isUseDelay)
		    Invoke("CloseWindow", 0.1f);
        else
            CloseWindow();
	}
	
	public void ShowWindow(string name)
	{
		// If the main popup's object is active, it is hidden at once, without a delay.
		if (guiPopupWindow.active)
		{
			guiPopupWindow.HideWindow(false);
		}
		
		if (IsShowed)
		{
			CloseWindow();
		}

		foreach(GameObject go in basicObjects)
		{
			go.SetActive(true);
			go.SetActiveRecursively(true);
		}
		m_isShowed = true;
		collider.enabled = true;
		// The name must be one of typeWindowNames, or the dictionary lookup throws
		// KeyNotFoundException.
		m_currentGameObject = m_typeObject[name].gameObject;
		m_currentWindowName = name;
	
	
		m_currentGameObject.SetActive(true);
		m_currentGameObject.SetActiveRecursively(true);

        // Each show resets both flags to true, so a caller that wants other values must set them
        // after ShowWindow.
        isUseDelay = true;
        isEscapeKeyResponds = true;

        if (OnShowWindow != null)
            OnShowWindow();

		if (GuiEventer.OnShowPopupWindow != null)
			GuiEventer.OnShowPopupWindow(gameObject);
	}
	
	public void ShowWindowStart(GameController.GameType gameType)
	{
		m_gameType = gameType;

		// Only GT_RAGDOLL opens a panel ("ragdoll_start"). Other types are stored but show
		// nothing.
		switch(gameType)
		{
			case GameController.GameType.GT_RAGDOLL:
			{
				ShowWindow("ragdoll_start");		
			}
			break;
		}
	}
	
	private void OnPushedPlay()
	{
		// Applies the type recorded by ShowWindowStart, while OnPushedExit switches to GT_KICKING.
		Singleton<GameController>.Instance.SetGameType(m_gameType);
	}

	private void OnPushedExit()
	{
		Singleton<GameController>.Instance.SetGameType(GameController.GameType.GT_KICKING);
	}

}
