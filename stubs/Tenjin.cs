// Stand-in for the Tenjin attribution SDK: prints what it would send.
using System;

public class Tenjin
{
    string apiKey;

    public static Tenjin getInstance(string apiKey) { return new Tenjin { apiKey = apiKey }; }

    public void Connect() { Console.WriteLine("[Tenjin] connect, key " + apiKey); }

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
    {
        Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "[Tenjin] transaction {0} x{1} at {2} {3}, id {4}, key {5}", productId, quantity, unitPrice, currencyCode, transactionId, apiKey));
    }
}
