/*
 * Binds one purchasable gem pack to a button. SetInfo stores the product id, shows the gem count
 * and the price formatted as currency for the store's region, and hooks the click to Buy. Buy
 * starts the purchase with the game manager's pack callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GemPackButton : MonoBehaviour
{
    public Text gemAmount;
    public Text price;
    public Button button;

    string m_ProductId;

    public void SetInfo(GemPack pack)
    {
        m_ProductId = pack.id;
        gemAmount.text = pack.gems.ToString();
        price.text = pack.price.ToString("C", SingletonMB<IapManager>.Instance.currencyRegion);
        button.onClick.AddListener(Buy);
    }

    void Buy()
    {
        SingletonMB<IapManager>.Instance.Buy(m_ProductId, SingletonMB<GameManager>.Instance.PackPurchaseCallback);
    }
}
