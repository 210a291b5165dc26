/*
 * Step that turns on money bar clicks after 0.2 seconds and completes when the store opens,
 * selecting the tab named by m_tabName. Its overrides skip the base collider handling.
 */
using UnityEngine;

public class BriefingTaskPushOnShop : BriefingTask
{
	public string m_tabName;

	public override void OnTaskEnable()
	{
		Invoke("EnableStoreButton", 0.2f);
		StoreController.Instance.OnShowStore += OnShowStore;
	}
	
	public override void OnTaskDisable()
	{
		MoneyBar.Instance.clickEnabled = false;
		StoreController.Instance.OnShowStore -= OnShowStore;
	}

    private void OnShowStore()
	{
		StoreController.Instance.weaponTabController.SelectTab(m_tabName);
		Complete();
		// Runs after Complete and switches the disable holder's colliders back off.
		SetEnableColliders(false);
		MoneyBar.Instance.clickEnabled = false;
	}

	private void EnableStoreButton()
	{
		MoneyBar.Instance.clickEnabled = true;
	}
}
