// Stand-in for the GameAnalytics SDK: prints each event it is sent.
using System;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete,
        Fail
    }

    public enum GAResourceFlowType
    {
        Source,
        Sink
    }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02)
        {
            Console.WriteLine("[GameAnalytics] progression " + status + " " + progression01 + " " + progression02);
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, int score)
        {
            Console.WriteLine("[GameAnalytics] progression " + status + " " + progression01 + " " + progression02 + " " + score);
        }

        public static void NewDesignEvent(string eventName)
        {
            Console.WriteLine("[GameAnalytics] design " + eventName);
        }

        /// <summary>
        /// The receipt and signature are dropped, where the real SDK sends them for receipt
        /// validation.
        /// </summary>
        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Console.WriteLine("[GameAnalytics] business " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Console.WriteLine("[GameAnalytics] resource " + flowType + " " + currency + " " + amount + " " + itemType + " " + itemId);
        }
    }
}
