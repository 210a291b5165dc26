/*
 * On click, spends price through MoneyBar, adds heartCount hearts and notifies the store, or opens
 * the money popup when the balance is short.
 */
using UnityEngine;

public class GuiBayHeartButton : MonoBehaviour {
	public int price;
	public int heartCount;
	void OnClick()
	{
		if(MoneyBar.Instance.money>=price) {
			MoneyBar.Instance.cashMoney(price);
			HeartButton.Instance.AddHearts(heartCount);
			StoreController.Instance.NotifyBoughtHeart();
		} else {
			InputController.Instance.guiPopupWindow.ShowWindow(GuiPopupWindow.WindowType.PWT_MONEY,string.Empty);
		}
	}
}
