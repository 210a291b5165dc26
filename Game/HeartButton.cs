/*
 * Heart counter button. The count comes from PlayerPrefs "PlayerHearts" (default 2), is set to 2
 * if the briefing has not happened, is shown capped as "99+", and is saved on destroy. Clicking
 * spends one heart to restore the current character's strength when it is below 75 percent, or
 * opens the store when no hearts are left.
 */
using UnityEngine;

public class HeartButton : Singleton<HeartButton> 
{	
    public UILabel lable;
    public UISprite background;
    [HideInInspector] public bool clickEnabled = true;
    public delegate void OnPushEvent();
    public OnPushEvent OnPush = null;
    [HideInInspector] public bool isResteblishCharacterAndCheckPercent = true;
    
    private int m_heartCount;
    private UIButtonSound m_buttonSound;
    private UIButton m_button;
    private UIButtonScale m_buttonScale;
    
    public int HeartCount
    {
        get { return m_heartCount; }
    }

	private void Awake() 
	{
        m_buttonSound = GetComponent<UIButtonSound>();
        m_button = GetComponent<UIButton>();
        m_buttonScale = GetComponent<UIButtonScale>();
    }
    
    void Start ()
	{
        m_heartCount = PlayerPrefs.GetInt("PlayerHearts", 2);
        if (!Singleton<BriefingController>.Instance.wasBriefing)
            m_heartCount = 2;
        UpdateLabel();
	}
    
    public void Show()
    {
        lable.enabled = true;
        background.enabled = true;
    }
    
    public void SetEnabled(bool enabledButton)
    {
        // Only the sound and scale feedback are switched, and clicks are still handled.
        m_buttonSound.enabled = enabledButton;
        m_buttonScale.enabled = enabledButton;
    }
    
    private void UpdateLabel()
    {
        string val = string.Empty;
        // A count of 150 is shown as "99+", while the stored count stays 150.
        if (m_heartCount > 99)
            val = "99+";
        else
            val = m_heartCount.ToString();
        lable.text = val;
    }
    
    public void AddHearts(int count)
    {
        m_heartCount += count;
        UpdateLabel();
    }
    
    public void RemoveHearts(int count)
    {
        m_heartCount -= count;
        // Removal stops at 0, but AddHearts has no upper limit.
        if (m_heartCount < 0)
            m_heartCount = 0;
        UpdateLabel();
    }
    
    private void OnClick()
    {        
        if (clickEnabled)
        {
	        	if (m_heartCount > 0)
	        	{
						// At 75 percent or more nothing happens and no heart is spent.
						if (Singleton<CharacterChangeController>.Instance.CurrentCharacter.percentStrength < 75.0f)
                                {
								RemoveHearts(1);
                       			Singleton<CharacterChangeController>.Instance.CurrentCharacter.ReestablishAllStrength();
                       			
		                        if (OnPush != null)
		                            OnPush();
	                    	}
	        	}
	        	else
	        	{
	        		Singleton<StoreController>.Instance.ShowStore("HeartsButton", string.Empty);
	        	}
		}
    }
    
    public void Save()
    {
        // Writes the count to PlayerPrefs on OnDestroy. Other code can call it too.
        PlayerPrefs.SetInt("PlayerHearts", m_heartCount);
    }
    
    public void OnDestroy()
    {
        Save();
    }
}
