/*
 * Base for one briefing step. Activating its object disables the colliders under one holder, and
 * deactivating re-enables those under the other. Complete hides the step and asks
 * BriefingController for the next. Subclasses add their own listeners in OnTaskEnable and
 * OnTaskDisable.
 */
using UnityEngine;
using System;

public class BriefingTask : MonoBehaviour
{
	public Transform m_holderEnableColliders;
	public Transform m_holderDisableColliders;
	public Collider m_ignoreColliderWhenEnable;

	void OnEnable ()
	{
		OnTaskEnable();
	}

	void OnDisable ()
	{
		OnTaskDisable();
	}

	/// <summary>
	/// Both holders are re-enabled on destruction so no collider stays switched off.
	/// </summary>
	void OnDestroy()
	{
		if (m_holderEnableColliders != null)
			SetEnableColliders(m_holderEnableColliders, true);

		if (m_holderDisableColliders != null)
			SetEnableColliders(m_holderDisableColliders, true);
	}

	public virtual void OnTaskEnable()
	{
		SetEnableColliders(false);
	}

	public virtual void OnTaskDisable()
	{
		SetEnableColliders(true);
	}

	/// <summary>
	/// Deactivating first runs OnDisable and the subclass cleanup, before the next task's OnEnable.
	/// </summary>
	public void Complete()
	{
		enabled = false;
		gameObject.SetActive(false);
		BriefingController.Instance.NextTask();
	}

	/// <summary>
	/// false targets the disable holder and true the enable holder; a missing holder is skipped.
	/// </summary>
	protected void SetEnableColliders(bool _enable)
	{
		Transform holder = m_holderEnableColliders;

		if (!_enable)
			holder = m_holderDisableColliders;

		if (holder == null)
			return;

		SetEnableColliders(holder, _enable);
	}

	/// <summary>
	/// Walks exactly two levels, categories and then their children, and touches only those with a
	/// collider; when disabling, the ignored collider is forced on instead.
	/// </summary>
	private void SetEnableColliders(Transform holder, bool _enable)
	{
		for (int i = 0; i < holder.childCount; i++)
		{
			Transform categoryCollider = holder.GetChild(i);

			for (int j = 0; j < categoryCollider.childCount; j++)
			{
				Transform collider = categoryCollider.GetChild(j);

				if (collider.collider != null)
				{
					if (collider.collider.Equals(m_ignoreColliderWhenEnable) && _enable == false)
						collider.collider.enabled = true;
					else
						collider.collider.enabled = _enable;
				}
			}
		}
	}
}
