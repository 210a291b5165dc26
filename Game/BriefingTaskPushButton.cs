/*
 * Step that attaches a temporary handler to m_button, hides an optional label and can enable the
 * button's collider for the step's duration, undoing each on disable. On press it hides or shows
 * the store according to the flags, then completes.
 */
using UnityEngine;

public class BriefingTaskPushButton : BriefingTask
{
	public GameObject m_button;
	public bool m_isShowStoreWhenComplete;
	public bool m_isHideStoreWhenComplete;
	public UILabel m_hideLebel;
	public bool m_isAutoEnableButton;

	private UIButtonMessage m_buttonMessage;


	public override void OnTaskEnable()
	{
		base.OnTaskEnable();

		// const: NGUI Функция кнопки при нажатии
		m_buttonMessage = m_button.AddComponent<UIButtonMessage>();
		m_buttonMessage.functionName = "OnPushButton";
		m_buttonMessage.target = gameObject;

		if (m_hideLebel != null)
			m_hideLebel.enabled = false;

		if (m_isAutoEnableButton)
			m_button.collider.enabled = true;
	}

	public override void OnTaskDisable()
	{
		base.OnTaskDisable();
		Destroy(m_buttonMessage);

		if (m_hideLebel != null)
			m_hideLebel.enabled = true;

		if (m_isAutoEnableButton)
			m_button.collider.enabled = false;
	}

	private void OnPushButton()
	{
		if (enabled)
		{
			// Hide wins when both flags are set; with neither set, the store is left untouched.
			if (m_isHideStoreWhenComplete)
				StoreController.Instance.HideStore(true);
			else if (m_isShowStoreWhenComplete)
				StoreController.Instance.ShowStore(string.Empty, string.Empty);

			Complete();
		}
	}
}
