// Stand-in for the Ultimate Mobile cross-platform layer (UM_*): prints what it is asked; the billing client follows the Android one.
using System;
using SA.Pattern;

public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
    public void ShowAchievementsUI()
    {
        Console.WriteLine("[UM] show achievements UI");
    }

    public void ShowLeaderBoardsUI()
    {
        Console.WriteLine("[UM] show leaderboards UI");
    }

    public void ResetAchievements()
    {
        Console.WriteLine("[UM] reset achievements");
    }
}

public class UM_InAppPurchaseManager
{
    public static readonly UM_InAppPurchaseManager Client = new UM_InAppPurchaseManager();

    public bool IsConnected
    {
#if UNITY_IOS
        get { return IOSInAppPurchaseManager.Instance.IsStoreLoaded; }
#else
        get { return AndroidInAppPurchaseManager.Client.IsConnected; }
#endif
    }
}
