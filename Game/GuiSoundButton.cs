/*
 * Sound toggle button. Setting IsSoundEnabled swaps the sprite, notifies OnChanges and passes the
 * value to AudioSystem. The state is read from the PlayerPrefs key "sound" in Awake, defaulting to
 * on, and written back on pause and quit.
 */
using UnityEngine;

public class GuiSoundButton : Singleton<GuiSoundButton> 
{
    public UISprite background;
    public string spriteNameOn;
    public string spriteNameOff;
    public delegate void DelegateChanges(bool enable);
    public DelegateChanges OnChanges = null;
    private bool m_isSoundEnabled;
    
	public bool IsSoundEnabled
	{
		get { return m_isSoundEnabled; }
        set 
        {
            m_isSoundEnabled = value;

            if (IsSoundEnabled)
                background.spriteName = spriteNameOn;
            else
                background.spriteName = spriteNameOff;

            if (OnChanges != null)
                OnChanges.Invoke(m_isSoundEnabled);

            AudioSystem.Instance.IsEnabled = m_isSoundEnabled;
        }
	}
	
	private void Awake()
	{
	    // status: 1 = sound | 0 = mute
	    int status = PlayerPrefs.GetInt("sound", 1);
        // Any stored value other than 1 counts as muted.
        if (status == 1)
            IsSoundEnabled = true;        
        else
            IsSoundEnabled = false;
	}
	
	private void OnClick()
	{
		if (IsSoundEnabled)
		{
			IsSoundEnabled = false;
		}
		else
		{
			IsSoundEnabled = true;
		}
	}
    
    private void OnApplicationPause(bool state)
    {
        // OnApplicationPause runs on both pause and resume, and the state is saved either way
        // because the argument is not read.
        if (IsSoundEnabled)
            PlayerPrefs.SetInt("sound", 1);
        else
            PlayerPrefs.SetInt("sound", 0);
    }
    
    private void OnApplicationQuit()
    {
		if (IsSoundEnabled)
            PlayerPrefs.SetInt("sound", 1);
        else
            PlayerPrefs.SetInt("sound", 0);
    }
}
