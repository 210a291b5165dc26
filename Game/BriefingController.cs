/*
 * Runs a tutorial as an ordered chain of child task objects. Awake collects them. Init then either
 * skips straight to the end when PlayerPrefs records a finished briefing, or locks normal input
 * and activates the first task. Each task's completion calls NextTask until the list runs out, and
 * EndBriefing restores input, saves the flag, destroys the task holder and raises
 * OnBriefingCompleted.
 */
using UnityEngine;
using System.Collections.Generic;

public class BriefingController : Singleton<BriefingController>
{
	private bool m_wasBriefing;
	public bool wasBriefing { get { return m_wasBriefing; } }

	// For Bubble Task
	public Transform m_parentOfTasks;
	/// <summary>
	/// Order follows the child order under m_parentOfTasks; a child without a BriefingTask adds a
	/// null entry.
	/// </summary>
	private List<BriefingTask> m_tasks = new List<BriefingTask>();
	private int m_currentTaskIndex;
	private BriefingTask m_currentTask;
	public System.Action OnBriefingCompleted = delegate{};
	
	// For PlayMinigame task
	public GuiMiniGamePanelController m_guiMiniGamePanelController;

	// For ColliderTasks
	public GameObject m_briefingGestureRecognizers;
	
	// Other things
	public UIDraggablePanel[] m_weaponDraggablePanels;
	public UIButtonMessage[] m_disableButtonsWhenActiveBriefing;

	// MonoBehaviour
	void Awake()
	{
		// Starts at -1 so the first NextTask advances to index 0.
		m_currentTaskIndex = -1;
		enabled = false;

		// Only a stored 1 counts as finished; any other value, including the missing-key default
		// 0, replays the briefing.
		int wasBriefing = PlayerPrefs.GetInt("WasBriefing", 0);
		if (wasBriefing == 1)
		{
			m_wasBriefing = true;
		}
		else
		{
			m_wasBriefing = false;
		}


		for (int i = 0; i < m_parentOfTasks.childCount; i++)
		{
			BriefingTask task = m_parentOfTasks.GetChild(i).GetComponent<BriefingTask>();
			m_tasks.Add(task);
		}
	}

	public void Init()
	{
		if (m_wasBriefing)
		{
			EndBriefing();
		}
		else
		{
			SetEnableBriefing(true);
			NextTask();
		}
	}

	// Help methods
	public void SetEnableBriefing(bool _enabled)
	{
		// Every switch is inverted: true disables gesture input, the store, money bar clicks,
		// ragdoll control, the weapon panels and the listed buttons, and false restores them.
		Singleton<InputController>.Instance.m_inputRecognizers.SetActive(!_enabled);
		m_guiMiniGamePanelController.SetDisableInBriginf(_enabled);
		Singleton<StoreController>.Instance.SetEnabledStore(!_enabled);
		Singleton<MoneyBar>.Instance.clickEnabled = !_enabled;
		Singleton<InputController>.Instance.isRagdollControlEnabled = !_enabled;

		foreach (UIDraggablePanel draggablePanel in m_weaponDraggablePanels)
		{
			draggablePanel.enabled = !_enabled;
		}

		foreach (UIButtonMessage button in m_disableButtonsWhenActiveBriefing)
		{
			button.enabled = !_enabled;
		}
	}

	public void EndBriefing()
	{
		m_wasBriefing = true;

		SetEnableBriefing(false);
		PlayerPrefs.SetInt("WasBriefing", 1);
		// Destroying the holder removes all task children with it.
		Destroy(m_parentOfTasks.gameObject);
		OnBriefingCompleted();
	}

	public void NextTask()
	{
		m_currentTaskIndex++;

		// With three tasks, indexes 0, 1 and 2 activate in turn and the fourth call ends the
		// briefing; activating a task's object runs its OnEnable setup.
		if (m_currentTaskIndex < m_tasks.Count)
		{
			m_currentTask = m_tasks[m_currentTaskIndex];

			m_currentTask.gameObject.SetActive(true);
		}
		else
		{
			EndBriefing();
		}
	}
}
