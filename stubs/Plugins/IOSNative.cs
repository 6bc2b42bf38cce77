// Stand-in for the iOS native plugin (StoreKit, Game Center, iCloud, native popups): prints what it is asked, answers through the
// static actions the game subscribes to; StoreKit answers unpaid (a purchase fails);
// iCloud keeps its key/values in icloud.dat under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public abstract class ISN_Singleton<T> : SA.Pattern.Singleton<T> where T : MonoBehaviour, new()
{
}

public class ISN_Error
{
    public int Code;
    public string Description;
}

public class ISN_Result
{
    public bool IsSucceeded;
    public ISN_Error Error;
}

public enum InAppPurchaseState
{
    Purchased,
    Restored,
    Deferred,
    Failed
}

public class IOSStoreKitResult : ISN_Result
{
    public string ProductIdentifier;
    public InAppPurchaseState State;
    public string Receipt = string.Empty;
}

public class IOSStoreKitRestoreResult : ISN_Result
{
}

public class IOSProductTemplate
{
    public string Id;
    public string CurrencyCode = string.Empty;
    public int PriceInMicros;
}

public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager>
{
    public static Action<ISN_Result> OnStoreKitInitComplete;
    public static Action<IOSStoreKitResult> OnTransactionComplete;
    public static Action<IOSStoreKitRestoreResult> OnRestoreComplete;

    public List<IOSProductTemplate> Products = new List<IOSProductTemplate>();

    public bool IsStoreLoaded { get; private set; }

    /// <summary>
    /// Succeeds at once and loads no products, so GetProductById falls back to an empty template
    /// for any id not put in Products.
    /// </summary>
    public void LoadStore(bool forceReload)
    {
        Console.WriteLine("[StoreKit] load store");
        IsStoreLoaded = true;
        if (OnStoreKitInitComplete != null)
        {
            OnStoreKitInitComplete(new ISN_Result { IsSucceeded = true });
        }
    }

    // Product details are not served: an unknown product carries only its id (no currency, price 0).
    public IOSProductTemplate GetProductById(string id)
    {
        return Products.Find(p => p.Id == id) ?? new IOSProductTemplate { Id = id };
    }

    /// <summary>
    /// Nothing is bought: OnTransactionComplete gets a Failed state with error code 0 before
    /// BuyProduct returns.
    /// </summary>
    public void BuyProduct(string id)
    {
        Console.WriteLine("[StoreKit] buy " + id + ": failed");
        IOSStoreKitResult result = new IOSStoreKitResult { ProductIdentifier = id, State = InAppPurchaseState.Failed };
        result.Error = new ISN_Error { Code = 0, Description = "Purchase failed" };
        if (OnTransactionComplete != null)
        {
            OnTransactionComplete(result);
        }
    }

    public void RestorePurchases()
    {
        Console.WriteLine("[StoreKit] restore purchases: none");
        if (OnRestoreComplete != null)
        {
            OnRestoreComplete(new IOSStoreKitRestoreResult { IsSucceeded = true });
        }
    }
}

public static class IOSNativePopUpManager
{
    public static void showMessage(string title, string message, string ok)
    {
        Console.WriteLine("[IOSNative] message: " + title + " / " + message + " [" + ok + "]");
    }
}

public class GK_AchievementTemplate
{
    public float Progress;
}

public static class GameCenterManager
{
    private static readonly Dictionary<string, GK_AchievementTemplate> Achievements = new Dictionary<string, GK_AchievementTemplate>();

    public static Action<ISN_Result> OnAuthFinished;

    static GameCenterManager()
    {
        Host.Resetting += () => IsPlayerAuthenticated = false;
    }

    public static bool IsPlayerAuthenticated { get; private set; }

    // The local player signs in; the answer comes on the next frame, as from the network.
    public static void Init()
    {
        Console.WriteLine("[GameCenter] sign in");
        Action answer = null;
        answer = () =>
        {
            Host.Frame -= answer;
            IsPlayerAuthenticated = true;
            if (OnAuthFinished != null)
            {
                Host.Run(() => OnAuthFinished(new ISN_Result { IsSucceeded = true }));
            }
        };
        Host.Frame += answer;
    }

    /// <summary>
    /// Only prints; no leaderboard keeps the score.
    /// </summary>
    public static void ReportScore(double score, string leaderboardId)
    {
        Console.WriteLine("[GameCenter] report score " + score + " to " + leaderboardId);
    }

    /// <summary>
    /// The given percent replaces the stored one even when lower, whereas Game Center keeps an
    /// achievement's highest reported progress.
    /// </summary>
    public static void SubmitAchievement(float percent, string id, bool notifyComplete)
    {
        Console.WriteLine("[GameCenter] achievement " + id + " " + percent + "%");
        Achievements[id] = new GK_AchievementTemplate { Progress = percent };
    }

    // Only achievements submitted in this run are known; others answer null.
    public static GK_AchievementTemplate GetAchievement(string id)
    {
        GK_AchievementTemplate a;
        return Achievements.TryGetValue(id, out a) ? a : null;
    }
}

public class iCloudData
{
    public string key;
    public string stringValue;

    public bool IsEmpty
    {
        get { return string.IsNullOrEmpty(stringValue); }
    }
}

public class iCloudManager : ISN_Singleton<iCloudManager>
{
    public static Action<ISN_Result> OnCloudInitAction;
    public static Action<iCloudData> OnCloudDataReceivedAction;
    public static Action<List<iCloudData>> OnStoreDidChangeExternally;

    // One line per key: base64 key, base64 value.
    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "icloud.dat"); }
    }

    public void init()
    {
        Console.WriteLine("[iCloud] init");
        if (OnCloudInitAction != null)
        {
            OnCloudInitAction(new ISN_Result { IsSucceeded = true });
        }
    }

    public void setString(string key, string value)
    {
        Console.WriteLine("[iCloud] set " + key);
        Dictionary<string, string> all = Read();
        all[key] = value;
        Directory.CreateDirectory(Application.persistentDataPath);
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, string> kv in all)
        {
            lines.Add(Encode(kv.Key) + " " + Encode(kv.Value));
        }
        File.WriteAllLines(FilePath, lines);
    }

    /// <summary>
    /// The answer comes before the call returns; a key never set arrives with a null value, which
    /// IsEmpty counts as empty.
    /// </summary>
    public void requestDataForKey(string key)
    {
        string value;
        Read().TryGetValue(key, out value);
        Console.WriteLine("[iCloud] request " + key + (value == null ? ": empty" : ""));
        if (OnCloudDataReceivedAction != null)
        {
            OnCloudDataReceivedAction(new iCloudData { key = key, stringValue = value });
        }
    }

    private static Dictionary<string, string> Read()
    {
        Dictionary<string, string> all = new Dictionary<string, string>();
        if (File.Exists(FilePath))
        {
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] s = line.Split(' ');
                if (s.Length == 2)
                {
                    all[Decode(s[0])] = Decode(s[1]);
                }
            }
        }
        return all;
    }

    private static string Encode(string s)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? string.Empty));
    }

    private static string Decode(string s)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }
}
