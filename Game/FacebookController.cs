/*
 * Posts to Facebook through the Prime31 plugin, either a link share or an image post of the saved
 * screenshot. Start hooks up the session and reauthorization callbacks. Two flags mark a pending
 * share or image post: the success handlers run the pending action and clear its flag, and the
 * failure handlers clear them. Post results are only logged by completionHandler.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;
using System.IO;

public class FacebookController : Singleton<FacebookController>
{	
	private string[] m_permissions;

	void Start()
	{
		FacebookManager.sessionOpenedEvent += sessionOpenedEvent;
		FacebookManager.loginFailedEvent += loginFailedEvent;
		FacebookManager.reauthorizationSucceededEvent += reauthorizationSucceededEvent;
		FacebookManager.reauthorizationFailedEvent += reauthorizationFailedEvent;
		
		FacebookCombo.init();
	}

	private void completionHandler(string error, object result)
	{
		Debug.Log("[FacebookController] completionHandler");
		if(error != null)
			Debug.LogError( error );
		else
			Prime31.Utils.logObject( result );
	}
		
	/// <summary>
	/// A new session runs only a pending image post; a pending share waits for reauthorization.
	/// </summary>
	private void sessionOpenedEvent()
	{
		Debug.Log("[FacebookController] sessionOpenedEvent");
		
		if( m_isNeedPostImageWhenReauthorization )
		{
			PostImage();
			m_isNeedPostImageWhenReauthorization = false;
		}
	}
	
	private void loginFailedEvent( P31Error error )
	{
		Debug.Log("[FacebookController] loginFailedEvent: " + error.message);
		
		m_isNeedPostImageWhenReauthorization = false;
	}
	
	private void reauthorizationFailedEvent( P31Error error )
	{
		Debug.Log("[FacebookController] reauthorizationFailedEvent");
		
		m_isNeedShareWhenReauthorization = false;
		m_isNeedPostImageWhenReauthorization = false;
	}
	
	private bool m_isNeedShareWhenReauthorization;
	private bool m_isNeedPostImageWhenReauthorization;
	
	private void reauthorizationSucceededEvent()
	{
		Debug.Log("[FacebookController] reauthorizationSucceededEvent");
		
		if( m_isNeedShareWhenReauthorization )
		{
			Sharing();
			m_isNeedShareWhenReauthorization = false;
		}
		
		if( m_isNeedPostImageWhenReauthorization )
		{
			PostImage();
			m_isNeedPostImageWhenReauthorization = false;
		}
	}
	
	void Sharing()
	{
		Debug.Log("[FacebookController] Sharing: " + FacebookCombo.isSessionValid());
		
        Flurry.LogEvent("Share On Facebook");
		Facebook.instance.postMessageWithLinkAndLinkToImage(string.Empty, "https://play.google.com/store/apps/details?id=com.scp.stickman", "Kick The Stickman", "http://images.example/stickman.jpg", "Download Now!", completionHandler);
	}
	
	/// <summary>
	/// Posts the bytes of screenshot.png in persistentDataPath; if the file is missing it logs an
	/// error and returns without posting.
	/// </summary>
	void PostImage()
	{
		Debug.Log("[FacebookController] PostImage: " + FacebookCombo.isSessionValid());
		
		{
			string filePath = Application.persistentDataPath + "/screenshot.png";
			if( !File.Exists( filePath ) )
			{
			    Debug.LogError( "there is no screenshot avaialable at path: " + filePath );
			    return;
			}
			
			var imageData = File.ReadAllBytes( filePath );
			
			Facebook.instance.postImage( imageData, "Kick The Stickman - https://play.google.com/store/apps/details?id=com.scp.stickman", completionHandler );
		}
	}
	
	/// <summary>
	/// Returns true when there is no valid session or the session already lists publish_actions.
	/// Otherwise it starts a reauthorization for publish permissions with an only-me audience and
	/// returns false; the outcome arrives later through the reauthorization events.
	/// </summary>
	bool CheckPublicPermission()
	{			
		if( FacebookCombo.isSessionValid() )
		{
			bool hasPublishPermission = false;
            List<object> permission = FacebookCombo.getSessionPermissions();
			foreach( string item in permission )
			{
				if( item == "publish_actions" )
				{
					hasPublishPermission = true;
				}
			}
			
			if( !hasPublishPermission )
			{
			    string[] permissionsArray = new string[] { "publish_actions", "publish_stream"};
				FacebookCombo.reauthorizeWithPublishPermissions(permissionsArray, FacebookSessionDefaultAudience.OnlyMe);
				
				return false;
			}
		}
		
		return true;
	}
}
