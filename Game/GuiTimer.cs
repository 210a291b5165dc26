using UnityEngine;

/// <summary>
/// A countdown in whole seconds, shown on an optional label while it runs. The seconds left come
/// from the clock, so they stay right while this object is inactive.
/// </summary>
public class GuiTimer : MonoBehaviour
{
	public UILabel label;
	
	private float m_endTime;
	private bool m_isRunning;
	
	public int currSecond
	{
		get { return m_isRunning ? Mathf.Max(0, Mathf.CeilToInt(m_endTime - Time.time)) : 0; }
	}
	
	void Update()
	{
		UpdateLabel();
	}
	
	public void StartTimer(int seconds)
	{
		m_endTime = Time.time + seconds;
		m_isRunning = true;
		UpdateLabel();
	}
	
	public void StopTimer()
	{
		m_isRunning = false;
		UpdateLabel();
	}
	
	private void UpdateLabel()
	{
		if (label != null)
		{
			label.enabled = currSecond > 0;
			label.text = currSecond.ToString();
		}
	}
}
