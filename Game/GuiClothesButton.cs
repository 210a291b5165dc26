/*
 * Store button for a hat or skin prefab: a click buys it when the balance covers realPrice, then
 * dresses the character using the prefab's name.
 */
using UnityEngine;

public  class GuiClothesButton : GuiBayButton {
	public GameObject itemPrefab;
	public ItemType itemType;

	public int realPrice;
	
	void Awake () {
		Init(realPrice.ToString(),StoreController.Instance.scalePrice,StoreController.Instance.priceRelPosition);
	}

	/// <summary>
	/// Runs for one frame: Init enables the component in Awake, and this turns it off after setting
	/// the preview sprite named like the prefab.
	/// </summary>
	void Update () {
		ViewCalculateScale(itemPrefab.name);
		enabled=false;
	}
	
	void OnClick() {
		if(!isBought) {
			if(MoneyBar.Instance.money>=realPrice){
				isBought=true;
				MoneyBar.Instance.cashMoney(realPrice);
			} else{
				InputController.Instance.guiPopupWindow.ShowWindow(GuiPopupWindow.WindowType.PWT_MONEY,string.Empty);
			}
		}
		// Checked again after the purchase attempt, so a successful purchase also dresses the item
		// on the same click.
		if(isBought) {
            switch (itemType)
            {
                case ItemType.HAT:
                    ClothesController.Instance.DressHat(itemPrefab.name);
                    break;
                case ItemType.SKIN:
                    ClothesController.Instance.DressSkin(itemPrefab.name);
                    break;
            }
		}
	}

	public enum ItemType { HAT, SKIN }
}
