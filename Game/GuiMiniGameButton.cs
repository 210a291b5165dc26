/*
 * When isClosed is set, Awake swaps the image button to the closed sprites, using the closed
 * normal sprite for hover as well.
 */
using UnityEngine;

public class GuiMiniGameButton : MonoBehaviour {
	public string miniGameName;
	public string normalSpriteCloseName;
	public string pressedSpriteCloseName;
	UIImageButton m_imageButton;
	public bool isClosed=true;
	void Awake () {
		m_imageButton=transform.GetComponent<UIImageButton>();
		if(isClosed) {
			m_imageButton.normalSprite=normalSpriteCloseName;
			m_imageButton.hoverSprite=normalSpriteCloseName;
			m_imageButton.pressedSprite=pressedSpriteCloseName;
		}
	}
	
	void Update () {
	
	}
}
