/*
 * Step that points the briefing tap recognizer's messages at this object, so OnTap completes it on
 * the next tap while enabled.
 */
using UnityEngine;

public class BriefingTaskOneTap : BriefingTask
{
	private TapRecognizer m_tapRecognizer;

	public override void OnTaskEnable()
	{
		base.OnTaskEnable();

		m_tapRecognizer = BriefingController.Instance.m_briefingGestureRecognizers.GetComponent<TapRecognizer>();
		m_tapRecognizer.EventMessageTarget = gameObject;
	}

	private void OnTap(TapGesture gesture)
	{
		if (enabled)
			Complete();
	}
}
