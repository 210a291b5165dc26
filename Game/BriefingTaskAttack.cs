/*
 * Step that counts attacks on the current character and updates the label. The third attack deals
 * 100 damage and completes the step. The listener and gesture input are attached on enable and
 * removed on disable.
 */
using UnityEngine;

public class BriefingTaskAttack : BriefingTask
{
	public UILabel m_attackCountLabel;
	private int m_charAttackCount;

	public override void OnTaskEnable()
	{
		base.OnTaskEnable();
		CharacterChangeController.Instance.CurrentCharacter.notyfiCharacterAttacked += OnCharAttacked;
		InputController.Instance.m_inputRecognizers.SetActive(true);
	}

	public override void OnTaskDisable()
	{
		base.OnTaskDisable();
		CharacterChangeController.Instance.CurrentCharacter.notyfiCharacterAttacked -= OnCharAttacked;
		InputController.Instance.m_inputRecognizers.SetActive(false);
	}
	
	public void OnCharAttacked()
	{
		m_charAttackCount++;
		// Complete runs before the label update, so "ATTACK 3 / 3" is set after the step's object
		// is already inactive; counts above three leave the label unchanged.
		if (m_charAttackCount == 3)
		{
			CharacterChangeController.Instance.CurrentCharacter.Damage(100);
			Complete();
		}
		
		switch(m_charAttackCount)
		{
			case 1: m_attackCountLabel.text = "ATTACK 1 / 3"; break;
			case 2: m_attackCountLabel.text = "ATTACK 2 / 3"; break;
			case 3: m_attackCountLabel.text = "ATTACK 3 / 3"; break;
		}
	}
}
