// Stand-in for the KetchappPromo cross-promotion SDK: prints the promotion it would show.
using System;

public static class KetchappPromo
{
    static bool squareLoaded, squareShown;

    public static void RequestKetchappPromo() { Console.WriteLine("[Promo] cross promotion requested"); }

    public static void FetchKetchappSquare()
    {
        squareLoaded = true;
        Console.WriteLine("[Promo] square fetched");
    }

    public static void ShowKetchappSquare(float x, float y)
    {
        if (!squareLoaded) return;
        squareShown = true;
        Console.WriteLine(FormattableString.Invariant($"[Promo] square shown at {x},{y}"));
    }

    public static void RemoveKetchappSquare()
    {
        if (squareShown) Console.WriteLine("[Promo] square removed");
        squareLoaded = squareShown = false;
    }
}
