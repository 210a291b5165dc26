/*
 * Shows and hides banner anchor objects in response to the ads flag, the briefing, the store and
 * the active mini-game. Awake subscribes to briefing completion, ad-loaded and mini-game events
 * and activates the hide anchor for the briefing. When the briefing completes, and on later flag
 * changes, the hide anchor is set to the inverse of the enabled flag.
 */
using UnityEngine;

public class MoceanController : Singleton<MoceanController>
{
	public bool IsEnabled
	{
		set
		{
			m_isEnabled = value;
			
			// Before the briefing the setter only stores the flag, and OnBriefingCompleted applies
			// it later.
			if (Singleton<BriefingController>.Instance.wasBriefing)
			{
				if (!m_isEnabled)
				{
					m_bannerAnchorHide.SetActive(true);
				}
				else
				{
					m_bannerAnchorHide.SetActive(false);
				}
			}
		}
	}

	public Camera uiCamera;
	public GameObject m_bannerAnchorClosedStore;
	public GameObject m_bannerAnchorShowedStore;
	public GameObject m_bannerAnchorRagdollGame;
	// для отображения у баннера при запуске брифинга.
	public GameObject m_bannerAnchorHide;
	
	private bool m_isEnabled = true;
	
	// Use this for initialization
	private void Awake()
	{
		Singleton<BriefingController>.Instance.OnBriefingCompleted += OnBriefingCompleted;
		
		MoPubCrossManager.onAdLoadedEvent += OnAdLoadedEvent;
		
		EventManager.OnChangedMiniGame += OnChangedMiniGame;
		
		// Для показа баннера во время брифинга
		m_bannerAnchorHide.SetActive(true);
	}

	public void ShowWhenOpenStore()
	{
		m_bannerAnchorShowedStore.SetActive(true);
	}

	public void ShowWhenCloseStore()
	{
		m_bannerAnchorShowedStore.SetActive(false);
	}
	
	private void OnBriefingCompleted()
	{
		m_bannerAnchorHide.SetActive(!m_isEnabled);
	}
	
	private void OnAdLoadedEvent()
	{
	}
	
	private void OnChangedMiniGame(string gameName)
	{
		// Only the empty name and "ragdoll" are handled. Any other name leaves the ragdoll anchor
		// unchanged.
		switch (gameName)
		{
			case "":
			{
				m_bannerAnchorRagdollGame.SetActive(false);
				
				break;
			}
			
			case "ragdoll":
			{
				m_bannerAnchorRagdollGame.SetActive(true);
				
				break;
			}
		}
	}
}
