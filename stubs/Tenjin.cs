// Stand-in for the Tenjin attribution SDK (Tenjin, BaseTenjin): transactions are only logged.
using UnityEngine;

public static class Tenjin
{
    public static BaseTenjin getInstance(string apiKey)
    {
        return new BaseTenjin(apiKey);
    }
}

public class BaseTenjin
{
    private readonly string apiKey;

    public BaseTenjin(string apiKey)
    {
        this.apiKey = apiKey;
    }

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice,
        string transactionId, string receipt, string signature)
    {
        // Only prints the purchase; the real SDK sends it to Tenjin's attribution service.
        Debug.Log("Tenjin(" + apiKey + "): transaction " + productId + " x" + quantity + " at " + unitPrice + " " + currencyCode
            + ", id " + transactionId + ", receipt " + (receipt == null ? "none" : "given")
            + ", signature " + (signature == null ? "none" : "given"));
    }
}
