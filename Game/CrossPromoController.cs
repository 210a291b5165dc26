/*
 * UI actions for cross-promotion and sharing: showing more-apps offers through the Chartboost and
 * Flurry controllers, opening an ad server hotlink, and capturing a screenshot before the
 * screenshot window opens.
 */
using UnityEngine;
using System.Collections;

public class CrossPromoController : MonoBehaviour
{
	public GuiPopupWindowScreenshot m_windowScreenshot;
	
	public void MoreApps()
	{		
		Singleton<ChartboostController>.Instance.ShowMoreAppsWhenRequestUser();
		
		Singleton<FlurryController>.Instance.OpenAppWall();
	}
	
	public void OpenHotlink()
	{
        Flurry.LogEvent("Open HotLink");
		Velvovex.AdServer.ExecuteHotLink();
	}
	
	bool m_isWaitHotlink = false;
	/// <summary>
	/// Polls a web request every 0.5 s and opens its text as a URL once done; it gives up when the
	/// waited time exceeds 6 s, i.e. on the 13th poll at 6.5 s.
	/// </summary>
	IEnumerator WaitHotlink()
	{
		m_isWaitHotlink = true;
		WWW link = new WWW("http://promo.example/geturl.php?id=kicktheneo");
		float maxSecond = 6.0f;
		float waitPeriod = 0.5f;
		float waitSecond = 0.0f;
		while(true)
		{
        	yield return new WaitForSeconds(waitPeriod);
			
			waitSecond += waitPeriod;
			if( link.isDone )
			{
				Application.OpenURL(link.text);
				break;
			}
			else if( waitSecond > maxSecond )
			{
				break;
			}
		}
		m_isWaitHotlink = false;
		
		yield break;
	}
	
	public void CaptureScreenshot()
	{
        Flurry.LogEvent("Capture Screenshot");
		Application.CaptureScreenshot("screenshot.png");
		
		// The window opens 0.5 s later, after the capture has had frames to be written.
		m_windowScreenshot.Invoke("ShowWindow", 0.5f);
	}
}
