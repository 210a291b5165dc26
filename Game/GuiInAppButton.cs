/*
 * Starts an in-app purchase for a product index. The callback always closes the buy-money popup
 * and, on success, credits m_moneyCount coins and optionally turns ads off.
 */
using UnityEngine;
public class GuiInAppButton : MonoBehaviour {

    public int m_productIndex;
    public int m_moneyCount;
    public bool m_isDisableAds;
    public GuiPopupBuyMoneyWindow m_popupBuyMoneyWindow;

    void OnClick()
    {
        InAppPurchaseController.Instance.PurchaseProduct(m_productIndex, OnPurchaseCallback);
    }
    void OnPurchaseCallback(string id, bool isSuccessful)
    {
        m_popupBuyMoneyWindow.CloseWindow();
        if (isSuccessful)
        {
            Purchase();
        }
    }

    /// <summary>
    /// Can also be called directly; it grants the reward without checking any purchase state.
    /// </summary>
    public void Purchase()
    {
        MoneyBar.Instance.AddMoney(m_moneyCount, true);
        if (m_isDisableAds)
        {
            SaveController.Instance.IsEnableAds = false;
        }
    }
}
