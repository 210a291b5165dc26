/*
 * Sizes the sprite on this object to its pixel size once in Awake, then removes only this
 * component.
 */
using UnityEngine;

public class GuiMakePixelPerfect : MonoBehaviour {

	void Awake () {
        UISprite sprite = transform.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.MakePixelPerfect();
        }
	    Destroy(this);
	}
}
