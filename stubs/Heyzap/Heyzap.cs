// Stand-in for the Heyzap ads SDK: rewarded videos, interstitials and banners, printed instead of shown.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        internal static bool started;

        public static void Start(string publisherId, int options)
        {
            // A new start of the SDK, as at each launch: nothing is loaded or on screen yet.
            started = true;
            HZIncentivizedAd.loaded = false;
            HZBannerAd.shownAt = null;
            Console.WriteLine("[Ads] started for publisher " + publisherId);
        }

        public static void ShowMediationTestSuite()
        {
            Console.WriteLine("[Ads] mediation test suite shown");
        }

        // Prints what an ad puts on screen; an SDK that isn't started shows nothing.
        internal static bool Shows(string what)
        {
            if (started) Console.WriteLine("[Ads] " + what);
            return started;
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdDisplayListener listener;
        internal static bool loaded;

        /// <summary>Set by a test: the network has no video to give, so none is available.</summary>
        public static bool noFill;
        /// <summary>Set by a test: the player stops each video before its end.</summary>
        public static bool incomplete;

        public static void SetDisplayListener(AdDisplayListener l) { listener = l; }

        public static void Fetch() { loaded = HeyzapAds.started; }

        public static bool IsAvailable() { return loaded && !noFill; }

        public static void Show()
        {
            if (!IsAvailable()) return;
            // Used up before the listener runs, so a fetch from the listener loads the next one.
            loaded = false;
            HeyzapAds.Shows(incomplete ? "rewarded video shown, stopped before the end" : "rewarded video shown to the end");
            if (listener == null) return;
            listener("show", "default");
            listener(incomplete ? "incentivized_result_incomplete" : "incentivized_result_complete", "default");
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener l) { listener = l; }

        public static void Show()
        {
            if (!HeyzapAds.Shows("interstitial shown") || listener == null) return;
            foreach (var state in new[] { "show", "audio_starting", "audio_finished", "hide" })
                listener(state, "default");
        }
    }

    public class HZBannerShowOptions
    {
        public string Position = "bottom";
    }

    public static class HZBannerAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdDisplayListener listener;

        /// <summary>Where the banner is on screen ("top", "bottom"), null when none is.</summary>
        public static string shownAt { get; internal set; }

        public static void SetDisplayListener(AdDisplayListener l) { listener = l; }

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            if (shownAt == options.Position || !HeyzapAds.Shows("banner shown at " + options.Position)) return;
            shownAt = options.Position;
            if (listener != null) listener("loaded", "default");
        }

        public static void Hide() { Remove("hidden"); }

        public static void Destroy() { Remove("destroyed"); }

        static void Remove(string how)
        {
            if (shownAt != null) Console.WriteLine("[Ads] banner " + how);
            shownAt = null;
        }
    }
}
