/*
 * Store button for one weapon. Awake sets up the price label using StoreController's scale and
 * position, and the first Update applies the scale. A click buys the weapon if there is enough
 * money, otherwise it shows the money popup, and once bought it equips the weapon.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiWeaponButton : GuiBayButton 
{	
	public Weapon weapon;	
	public int realPrice;
	
	void Awake()
	{
		Init(weapon.price.ToString(), Singleton<StoreController>.Instance.scalePrice, Singleton<StoreController>.Instance.priceRelPosition);
        realPrice = weapon.price;
	}
	
	void Update() 
	{ 
		if (weapon != null)
            ViewCalculateScale(weapon.name);
		
		// Turns itself off after one frame, so the scale update runs once. This also happens in
		// the editor because of ExecuteInEditMode.
		enabled = false;
	}
	
	private void OnClick()
	{
		if (isBought == false)
		{
			if (Singleton<MoneyBar>.Instance.money >= realPrice)	
			{
				isBought = true;
				Singleton<MoneyBar>.Instance.cashMoney(realPrice);
			}
			else
			{
				Singleton<InputController>.Instance.guiPopupWindow.ShowWindow(GuiPopupWindow.WindowType.PWT_MONEY);
			}
		}
		
		if (isBought)
		{
			Singleton<WeaponController>.Instance.SetWeapon(weapon.name);
		}
	}
}
