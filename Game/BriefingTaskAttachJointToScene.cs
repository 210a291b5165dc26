/*
 * Step that turns on gesture input with new weapon creation blocked. It completes once a joints
 * weapon is attached to the scene, first setting that weapon's character joint break force to 40.
 */
using UnityEngine;

public class BriefingTaskAttachJointToScene : BriefingTask
{
	public override void OnTaskEnable()
	{
		base.OnTaskEnable();
		InputController.Instance.m_inputRecognizers.SetActive(true);
		EventManager.OnJointsWeaponAttachToScene += OnJointsWeaponAttachToScene;
		InputController.Instance.m_isNotCreateNewWeapon = true;
	}

	public override void OnTaskDisable()
	{
		base.OnTaskDisable();
		EventManager.OnJointsWeaponAttachToScene -= OnJointsWeaponAttachToScene;
		InputController.Instance.m_inputRecognizers.SetActive(false);
		InputController.Instance.m_isNotCreateNewWeapon = false;
	}
	
	private void OnJointsWeaponAttachToScene(Weapon weapon)
	{
		weapon.m_jointToCharacter.breakForce = 40;
		Complete();
	}
}
