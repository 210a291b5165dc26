using UnityEngine;

/// <summary>
/// The player's balance: shown on its label, kept in PlayerPrefs, and a click on the bar opens the store.
/// </summary>
public class MoneyBar : Singleton<MoneyBar>
{
	public UILabel label;
	public GameObject shopButton;
	public int startMoney = 0;
	public bool clickEnabled = true;

	// Money earned this session (reported on quit); AddMoney with isEarned adds to it.
	public int moneyEarned;

	private int m_money;

	public int money
	{
		get { return m_money; }
	}

	private void Awake()
	{
		m_money = PlayerPrefs.GetInt("PlayerMoney", startMoney);
		UpdateLabel();
	}

	public void AddMoney(int amount, bool isEarned)
	{
		m_money += amount;
		if (isEarned)
		{
			moneyEarned += amount;
		}
		UpdateLabel();
	}

	public void cashMoney(int price)
	{
		m_money -= price;
		UpdateLabel();
	}

	public void Save()
	{
		PlayerPrefs.SetInt("PlayerMoney", m_money);
	}

	public void ShowShopButton(bool show)
	{
		shopButton.SetActive(show);
	}

	private void UpdateLabel()
	{
		label.text = m_money.ToString();
	}

	private void OnClick()
	{
		if (clickEnabled)
		{
			Singleton<StoreController>.Instance.ShowStore();
		}
	}
}
