/*
 * Step that adds a temporary button handler aimed at OnPushButton and shows the minigame panel. A
 * press while enabled re-enables the panel, hides it and completes. Disabling destroys the handler
 * and hides the panel.
 */
using UnityEngine;

public class BriefingTaskPlayMiniGame : BriefingTask
{
	public GameObject m_button;
	public GuiMiniGamePanelController guiMiniGamePanelController;

	private UIButtonMessage m_buttonMessage;

	public override void OnTaskEnable()
	{
		base.OnTaskEnable();
		
		// const: NGUI Функция кнопки при нажатии
		m_buttonMessage = m_button.AddComponent<UIButtonMessage>();
		// Must match the method name below, since the handler calls it by name.
		m_buttonMessage.functionName = "OnPushButton";
		m_buttonMessage.target = gameObject;
		guiMiniGamePanelController.Show();
	}

	public override void OnTaskDisable()
	{
		base.OnTaskDisable();
		Destroy(m_buttonMessage);
		guiMiniGamePanelController.Hide();
	}

	private void OnPushButton()
	{
		if (enabled)
		{
			guiMiniGamePanelController.SetDisableInBriginf(false);
			guiMiniGamePanelController.Hide();
			Complete();
		}
	}
}
