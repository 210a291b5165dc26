/*
 * Step that enables gesture input and places an arrow beside the current character. It completes
 * when a joints weapon is created, making that weapon's joint unbreakable; disabling removes the
 * listener and input.
 */
using UnityEngine;

public class BriefingTaskTapOnCharacter : BriefingTask
{
	public GameObject m_arrow;

	public override void OnTaskEnable()
	{
		base.OnTaskEnable();

		InputController.Instance.m_inputRecognizers.SetActive(true);
		EventManager.OnCreatedJointsWeapon += OnCreatedJointsWeapon;

		// The pelvis position, shifted 0.4 world units left, goes to screen space through the main
		// camera and back into the world space of the NGUI camera for layer 16; the arrow keeps
		// its own depth.
		Vector3 pos = CharacterChangeController.Instance.CurrentCharacter.pelvis.transform.position;
		pos.x -= 0.4f;
		
		Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
		Vector3 positionToNGUI = UICamera.FindCameraForLayer(16).camera.ScreenToWorldPoint(screenPos);
		positionToNGUI.z = m_arrow.transform.position.z;

		m_arrow.transform.position = positionToNGUI;
	}

	public override void OnTaskDisable()
	{
		base.OnTaskDisable();
		EventManager.OnCreatedJointsWeapon -= OnCreatedJointsWeapon;
		InputController.Instance.m_inputRecognizers.SetActive(false);
	}

	private void OnCreatedJointsWeapon(Weapon weapon)
	{
		weapon.m_jointToCharacter.breakForce = float.PositiveInfinity;
		Complete();
	}
}
