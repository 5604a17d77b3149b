/*
 * Forwards app start, resume and purchase events to the Tenjin SDK, using the API key set on the
 * component.
 */
using UnityEngine;

public class UaManager : SingletonMB<UaManager>
{
    public string API_KEY;

    void Start()
    {
        Tenjin.getInstance(API_KEY).Connect();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Reconnects only on resume, when pauseStatus is false.
        if (!pauseStatus)
        {
            Tenjin.getInstance(API_KEY).Connect();
        }
    }

    public void CompletedPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string TransactionId, string Receipt, string Signature)
    {
        Tenjin.getInstance(API_KEY).Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, TransactionId, Receipt, Signature);
    }
}
