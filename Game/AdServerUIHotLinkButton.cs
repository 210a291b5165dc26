using UnityEngine;
using System.Reflection;

/// <summary>
/// A button, that contains function to execute hot link and load hot link icon from server
/// </summary>
[ExecuteInEditMode()]
[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("AdServer/HotLink button")]


public class AdServerUIHotLinkButton : MonoBehaviour {

    public UITexture ApplicationIconContainer;
    
	private PropertyInfo _v3Property;
   
    private bool checkedVersion = false;
    private Texture2D icon;    

	void Awake () {
		checkNGUIVersion();
        icon = null;
        
        // The icon is requested again whenever server properties arrive. OnEnable also requests it
        // directly.
        Velvovex.AdServerCustomManager.OnLoadedActualPropertiesFromServer += onLoadData;
	}

    private void onLoadData()
    {
        Velvovex.AdServer.GetHotLinkIcon(tex =>
        {
            icon = tex;

            // The icon is applied only when both a container and a texture exist. A null texture
            // leaves the current one in place.
            if ((ApplicationIconContainer != null) && (icon != null))
            {
                // Set through the reflected mainTexture setter when UITexture has one, otherwise
                // through the material's mainTexture.
                if (_v3Property != null)
                    _v3Property.GetSetMethod(false).Invoke(ApplicationIconContainer, new object[] { icon });
                else
                    ApplicationIconContainer.material.mainTexture = icon;
            }
            
        });
    }

    void OnEnable () {
        onLoadData();
	}

    void OnDestroy () {
        Velvovex.AdServerCustomManager.OnLoadedActualPropertiesFromServer -= onLoadData;
    }

    void OnClick() 
    {
        Velvovex.AdServer.ExecuteHotLink();
    }

	
	private void checkNGUIVersion () {
				// get a reference to the mainTexture property if found, as it's only found in newer NGUI versions.
		PropertyInfo p = typeof(UITexture).GetProperty("mainTexture",BindingFlags.Instance|BindingFlags.Public| BindingFlags.SetProperty);
		// A read-only mainTexture is treated the same as a missing one.
		if ((p != null) && p.CanWrite)
			_v3Property = p;
		else
			_v3Property = null;

        checkedVersion = true;
		
	}

}
