/*
 * Switches between the kicking game and the ragdoll mini-game behind a fading back screen, and
 * pauses by setting Time.timeScale. SetGameType disables input, fades the back screen in and
 * records the new type. The tween's finish callback OnShowedBackscreen runs InitGame, which
 * toggles the kick GUI and enters or leaves the mini-game, and it schedules the fade-out, whose
 * end re-enables input.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameController : Singleton<GameController>
{
	public TweenColor backScreenTweenColor;
	public GuiPopupWindowMiniGame popupWinodwMiniGame;
	
	public enum GameState
	{
		GS_PLAY,
		GS_PAUSE,
	}
	
	public enum GameType
	{
		GT_KICKING,
		GT_RAGDOLL,
	}
	
	private GameState m_gameState;
	public GameState State
	{
		get
		{
			return m_gameState;
		}
	}
	
	private GameType m_gameType;
	public GameType Type
	{
		get
		{
			return m_gameType;
		}
	}
	
	private bool isGoToState;
	private UICamera uiCamera;
	
	private Dictionary<string, MiniGameController> m_miniGameControllers = new Dictionary<string, MiniGameController>();
	private MiniGameController m_currentMiniGameController;
	
	public Collider[] kickGameGUIColliders;
	public UIWidget[] kickGameGUIWidgets;
	
	public GuiTimer gameTimer;
	public JointObject jointObject;
	
	void Awake()
	{
		// Mini-game controllers are keyed by GameObject name; two with the same name would make
		// Add throw.
		MiniGameController[] controllers = FindObjectsOfType(typeof(MiniGameController)) as MiniGameController[];
		foreach(MiniGameController item in controllers)
		{
			m_miniGameControllers.Add(item.name, item);
		}		
		
		m_currentMiniGameController = null;
	}
	
	void Start()
	{
		m_gameType = GameType.GT_KICKING;
		isGoToState = false;
		uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<UICamera>();
	}
		
	public void SetGameType(GameType type)
	{
		// Requesting the current type does nothing, so the fade is not replayed.
		if( m_gameType != type )
		{			
			isGoToState = true;
			
			Singleton<InputController>.Instance.enabled = false;
			
			backScreenTweenColor.gameObject.SetActive(true);
			backScreenTweenColor.Play(true);
			// When the fade-in ends, the tween calls OnShowedBackscreen by name, which continues
			// the switch.
			backScreenTweenColor.callWhenFinished = "OnShowedBackscreen";
			
			Singleton<StoreController>.Instance.HideStore(true);
			
			switch( type )
			{
			case GameType.GT_KICKING:
				EventManager.NotifyChangedMiniGame(string.Empty);
				break;
			case GameType.GT_RAGDOLL:
				// Only the ragdoll type selects a controller, under the key "ragdoll"; switching
				// back to kicking uses that same controller in InitGame to leave the mini-game.
				m_currentMiniGameController = m_miniGameControllers["ragdoll"];
				EventManager.NotifyChangedMiniGame("ragdoll");
				break;
			}
			
			// Outside kicking, weapon and ragdoll input stay off until InitGame turns them on
			// again for kicking.
			if( GameType.GT_KICKING != type )
			{
				Singleton<InputController>.Instance.isWeaponControlEnabled = false;
				Singleton<InputController>.Instance.isRagdollControlEnabled = false;
			}
			
			m_gameType = type;
		}
	}
	
	public void EnableFallWeapon()
	{
		SetGameType(GameType.GT_RAGDOLL);
	}
	
	void OnShowedBackscreen()
	{
		// The fade-out starts 0.4 s after the screen is fully covered, while InitGame runs at once
		// behind it.
		Invoke("BackScreenOutPlay", 0.4f);
		
		InitGame(m_gameType);
	}
	
	void BackScreenOutPlay()
	{
		backScreenTweenColor.Play(false);
		backScreenTweenColor.callWhenFinished = "OnHiddenBackscreen";
	}
	
	void OnHiddenBackscreen()
	{
		Singleton<InputController>.Instance.enabled = true;
	}
	
	void InitGame(GameType gameType)
	{
		popupWinodwMiniGame.CloseWindow();
		
		switch(gameType)
		{
		case GameType.GT_KICKING:
			
			SetActiveByArray(kickGameGUIColliders, kickGameGUIWidgets, true);
			
			Singleton<InputController>.Instance.isWeaponControlEnabled = true;
			Singleton<InputController>.Instance.isRagdollControlEnabled = true;
		
			// Relies on m_currentMiniGameController having been set by an earlier switch to the
			// ragdoll game.
			m_currentMiniGameController.OnOutMiniGame();
			m_currentMiniGameController = null;
	
			
			break;
		default:
			
			SetActiveByArray(kickGameGUIColliders, kickGameGUIWidgets, false);
			m_currentMiniGameController.OnToMiniGame();
			
			break;
		}
	}
	
	void SetActiveByArray(Collider[] colliders, UIWidget[] widgets, bool state)
	{
		foreach( Collider collider in colliders )
		{
			collider.enabled = state;
		}
		
		foreach( UIWidget widget in widgets )
		{
			widget.enabled = state;
		}
	}
	
	/// <summary>
	/// Play restores timeScale 1 and pause sets 0, which stops time-scaled updates and physics.
	/// </summary>
	public void SetState(GameState state)
	{
		if( m_gameState != state )
		{
			switch( state )
			{
			case GameState.GS_PLAY:
				
				Time.timeScale = 1;
				
				break;
			case GameState.GS_PAUSE:
				
				Time.timeScale = 0;
				
				break;
			}
			
			m_gameState = state;
		}
	}
}
