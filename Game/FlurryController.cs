using System.Collections.Generic;
using UnityEngine;

public class FlurryController : Singleton<FlurryController>
{
    public bool isEnabled = true;

    void Start()
    {
        if (isEnabled)
        {
            StartSession();
            Invoke("StartApplicationLog", 2.0f);
        }
    }

    void StartApplicationLog()
    {
        Flurry.LogEvent("Start_Application");
    }
    void StartSession()
    {
#if UNITY_IPHONE
		if (FlurryBinding.getAgentVersion() != -1) 
		{
			FlurryBinding.notifyViaUrlSchemes(true);
			FlurryBinding.setVersionString("2.2.1");
			FlurryBinding.startSession(Keys.FLURRY_KEY);
		}
#endif
    }

    void OnApplicationQuit()
    {
        if (isEnabled)
        {
            Flurry.EndSession();
        }
    }
    void OnApplicationPause(bool state)
    {
        if (isEnabled)
        {
            if (state)
            {
                Flurry.EndSession();
            }
            else
            {
                StartSession();
            }
        }
    }

    public void OpenStore()
    {
        if (isEnabled)
        {
            Flurry.LogEvent("Open_Store");
        }
    }
    public void TutorialCompleted()
    {
        if (isEnabled)
        {
            Flurry.LogEvent("Tutorial_Completed");
        }
    }
    public void OpenAppWall()
    {
        if (isEnabled)
        {
            Flurry.LogEvent("Open_AppWall");
        }
    }

    public void Tap()
    {
        if (isEnabled)
        {
            Debug.Log("FlurryController Tap");
            Flurry.LogEvent("Tap");
        }
    }

    public void EarnedMoney(int session, int money)
    {
        if (isEnabled)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>() {{session.ToString(), money.ToString()}};
            Flurry.LogEvent("Money", dictionary);
        }
    }
}
