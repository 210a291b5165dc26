using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches between the GuiTab children of its object: one tab is shown, the others are hidden.
/// </summary>
public class GuiTabController : MonoBehaviour
{
	private List<GuiTab> m_tabs;
	private GuiTab m_currentTab;

	private List<GuiTab> tabs
	{
		get
		{
			if (m_tabs == null)
			{
				m_tabs = new List<GuiTab>();
				for (int i = 0; i < transform.childCount; i++)
				{
					GuiTab tab = transform.GetChild(i).GetComponent<GuiTab>();
					if (tab != null)
					{
						m_tabs.Add(tab);
					}
				}
			}
			return m_tabs;
		}
	}

	private void Start()
	{
		if (m_currentTab == null && tabs.Count > 0)
		{
			SelectTab(tabs[0]);
		}
	}

	public void SelectTab(string name)
	{
		foreach (GuiTab tab in tabs)
		{
			if (tab.gameObject.name == name)
			{
				SelectTab(tab);
				return;
			}
		}
	}

	public void SelectTab(GuiTab tab)
	{
		foreach (GuiTab other in tabs)
		{
			if (other != tab)
			{
				other.Deactivate();
			}
		}
		m_currentTab = tab;
		tab.Activate();
	}

	public void SetEnabledButtons(bool isEnabled)
	{
		foreach (GuiTab tab in tabs)
		{
			// A hidden tab's buttons are not collected yet (GuiTab caches them on first read), so
			// only its own button is switched.
			if (tab.root.activeInHierarchy)
			{
				tab.SetEnabled(isEnabled);
			}
			else
			{
				tab.SetEnabledRootButton(isEnabled);
			}
		}
	}

	// Shows the current tab again (and hides the others) when the tab holding this controller opens.
	public void Activate()
	{
		if (m_currentTab == null && tabs.Count > 0)
		{
			m_currentTab = tabs[0];
		}
		if (m_currentTab != null)
		{
			SelectTab(m_currentTab);
		}
	}

	public void Deactivate()
	{
		foreach (GuiTab tab in tabs)
		{
			tab.Deactivate();
		}
	}
}
