/*
 * Button that toggles WeaponController's sniper mode on each click and swaps its background sprite
 * to match, syncing once at Start.
 */
using UnityEngine;

public class ButtonChangeWeaponMode : MonoBehaviour
{
	public UISprite m_background;
	public string m_spriteNameWhenOn;
	public string m_spriteNameWhenOff;
	
	void Start ()
	{
		UpdateButton();
	}
	
	void OnClick()
	{
		WeaponController.Instance.m_isSniperMode = !WeaponController.Instance.m_isSniperMode;
		UpdateButton();
	}
	
	private void UpdateButton()
	{
		if (WeaponController.Instance.m_isSniperMode)
			m_background.spriteName = m_spriteNameWhenOn;
		else
			m_background.spriteName = m_spriteNameWhenOff;
	}
}
