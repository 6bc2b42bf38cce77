// Stand-in for the Heyzap ads SDK: prints what it is asked and answers through the display listeners the game sets.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int options)
        {
            Console.WriteLine("[Heyzap] start " + publisherId);
        }

        public static void ShowMediationTestSuite()
        {
            Console.WriteLine("[Heyzap] show mediation test suite");
        }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_TOP = "top";
        public string Position;
    }

    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            Console.WriteLine("[Heyzap] show banner " + options.Position);
        }

        public static void Hide()
        {
            Console.WriteLine("[Heyzap] hide banner");
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        // The listener the game set; a test may call it with any state.
        public static AdDisplayListener Listener;
        public static bool Available;

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            Listener = listener;
        }

        /// <summary>
        /// Makes an ad available at once and tells the listener before Fetch returns, with no
        /// network request.
        /// </summary>
        public static void Fetch()
        {
            Console.WriteLine("[Heyzap] fetch interstitial");
            Available = true;
            Raise("available");
        }

        public static bool IsAvailable()
        {
            return Available;
        }

        /// <summary>
        /// The ad opens and closes within this call, with "show" then "hide" reaching the listener
        /// back to back, whereas a real ad stays up until the player closes it.
        /// </summary>
        public static void Show()
        {
            Console.WriteLine("[Heyzap] show interstitial");
            Available = false;
            Raise("show");
            Raise("hide");
        }

        private static void Raise(string state)
        {
            if (Listener != null)
            {
                Listener(state, "default");
            }
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        // The listener the game set; a test may call it with any state.
        public static AdDisplayListener Listener;
        public static bool Available;
        // What a shown video ends with: "incentivized_result_complete", "incentivized_result_incomplete" or "failed".
        public static string Result = "incentivized_result_complete";

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            Listener = listener;
        }

        public static void Fetch()
        {
            Console.WriteLine("[Heyzap] fetch rewarded video");
            Available = true;
            Raise("available");
        }

        public static bool IsAvailable()
        {
            return Available;
        }

        public static void Show()
        {
            Console.WriteLine("[Heyzap] show rewarded video: " + Result);
            Available = false;
            Raise("show");
            Raise(Result);
            Raise("hide");
        }

        private static void Raise(string state)
        {
            if (Listener != null)
            {
                Listener(state, "default");
            }
        }
    }
}
