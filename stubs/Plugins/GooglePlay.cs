// Stand-in for the native plugin's Google Play services (sign-in, achievements, leaderboards, saved games): prints what it
// is asked, answers through the static actions the game subscribes to; saved games are kept in snapshots.dat under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SA.Pattern;
using UnityEngine;

public class GooglePlayResult
{
    public bool IsSucceeded;
    public string Message;
}

public class GooglePlayConnectionResult
{
    public bool IsSuccess;
    public int code;
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
    public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    public bool IsConnected { get; private set; }

    /// <summary>
    /// Succeeds at once, raising the result before Connect returns, where the real service signs
    /// the player in asynchronously.
    /// </summary>
    public void Connect()
    {
        Console.WriteLine("[GooglePlay] connect");
        IsConnected = true;
        if (ActionConnectionResultReceived != null)
        {
            ActionConnectionResultReceived(new GooglePlayConnectionResult { IsSuccess = true, code = 0 });
        }
    }
}

public enum GPAchievementState
{
    STATE_UNLOCKED
}

public class GPAchievement
{
    public GPAchievementState State;
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public static Action<GooglePlayResult> ActionAchievementsLoaded;
    public static Action<GooglePlayResult> ActionLeaderboardsLoaded;

    private readonly HashSet<string> _unlocked = new HashSet<string>();

    public void LoadAchievements()
    {
        Console.WriteLine("[GooglePlay] load achievements");
        Raise(ActionAchievementsLoaded);
    }

    public void LoadLeaderBoards()
    {
        Console.WriteLine("[GooglePlay] load leaderboards");
        Raise(ActionLeaderboardsLoaded);
    }

    // Only achievements unlocked in this run are known; others answer null.
    public GPAchievement GetAchievement(string id)
    {
        return _unlocked.Contains(id) ? new GPAchievement { State = GPAchievementState.STATE_UNLOCKED } : null;
    }

    public void UnlockAchievementById(string id)
    {
        Console.WriteLine("[GooglePlay] unlock achievement " + id);
        _unlocked.Add(id);
    }

    /// <summary>
    /// Only prints: no step count is kept and the achievement never becomes unlocked, unlike the
    /// real service.
    /// </summary>
    public void IncrementAchievementById(string id, int steps)
    {
        Console.WriteLine("[GooglePlay] increment achievement " + id + " by " + steps);
    }

    /// <summary>
    /// Only prints; no leaderboard keeps the score.
    /// </summary>
    public void SubmitScoreById(string leaderboardId, long score)
    {
        Console.WriteLine("[GooglePlay] submit score " + score + " to " + leaderboardId);
    }

    private static void Raise(Action<GooglePlayResult> action)
    {
        if (action != null)
        {
            action(new GooglePlayResult { IsSucceeded = true });
        }
    }
}

public class GP_SnapshotMeta
{
    public string Title;
    public string Description;
    public long LastModifiedTimestamp;
}

public class GP_Snapshot
{
    public GP_SnapshotMeta meta = new GP_SnapshotMeta();
}

public class GP_SnapshotConflict
{
    public GP_Snapshot Snapshot;
    public GP_Snapshot ConflictingSnapshot;

    /// <summary>
    /// Only prints; the chosen snapshot is not written anywhere.
    /// </summary>
    public void Resolve(GP_Snapshot snapshot)
    {
        Console.WriteLine("[GooglePlay] resolve conflict with " + snapshot.meta.Title);
    }
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
    public GP_Snapshot Snapshot;
}

public class GP_DeleteSnapshotResult : GooglePlayResult
{
}

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
    public static Action<GooglePlayResult> ActionAvailableGameSavesLoaded;
    public static Action<GP_SnapshotConflict> ActionConflict;
    public static Action<GP_SpanshotLoadResult> ActionGameSaveResult;
    public static Action<GP_DeleteSnapshotResult> ActionGameSaveRemoved;

    // One line per snapshot: base64 title, base64 description, base64 data, timestamp.
    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "snapshots.dat"); }
    }

    // A copy, so the game may delete while it goes through it.
    public List<GP_SnapshotMeta> AvailableGameSaves
    {
        get
        {
            List<GP_SnapshotMeta> list = new List<GP_SnapshotMeta>();
            foreach (string[] s in Read())
            {
                list.Add(new GP_SnapshotMeta { Title = Decode(s[0]), Description = Decode(s[1]), LastModifiedTimestamp = long.Parse(s[3]) });
            }
            return list;
        }
    }

    public void ShowSavedGamesUI(string title, int maxNumberOfSavedGamesToShow, bool allowAddButton, bool allowDelete)
    {
        Console.WriteLine("[GooglePlay] show saved games UI " + title);
    }

    // The saves come back on the next frame, as from the network.
    public void LoadAvailableSavedGames()
    {
        Console.WriteLine("[GooglePlay] load saved games");
        Invoke("SavedGamesLoaded", 0);
    }

    private void SavedGamesLoaded()
    {
        if (ActionAvailableGameSavesLoaded != null)
        {
            ActionAvailableGameSavesLoaded(new GooglePlayResult { IsSucceeded = true });
        }
    }

    /// <summary>
    /// The image and played time are ignored, and the file write and the result both happen before
    /// the call returns instead of coming later from the service.
    /// </summary>
    public void CreateNewSnapshot(string name, string description, Texture2D image, string data, long playedTime)
    {
        Console.WriteLine("[GooglePlay] save snapshot " + name);
        long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        List<string[]> all = Read();
        all.RemoveAll(s => Decode(s[0]) == name);
        all.Add(new[] { Encode(name), Encode(description), Encode(data), time.ToString() });
        Write(all);
        if (ActionGameSaveResult != null)
        {
            GP_Snapshot snapshot = new GP_Snapshot();
            snapshot.meta.Title = name;
            snapshot.meta.Description = description;
            snapshot.meta.LastModifiedTimestamp = time;
            ActionGameSaveResult(new GP_SpanshotLoadResult { IsSucceeded = true, Message = "Saved", Snapshot = snapshot });
        }
    }

    public void DeleteSpanshotByName(string name)
    {
        Console.WriteLine("[GooglePlay] delete snapshot " + name);
        List<string[]> all = Read();
        all.RemoveAll(s => Decode(s[0]) == name);
        Write(all);
        if (ActionGameSaveRemoved != null)
        {
            ActionGameSaveRemoved(new GP_DeleteSnapshotResult { IsSucceeded = true });
        }
    }

    private static List<string[]> Read()
    {
        List<string[]> list = new List<string[]>();
        if (File.Exists(FilePath))
        {
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] s = line.Split(' ');
                if (s.Length == 4)
                {
                    list.Add(s);
                }
            }
        }
        return list;
    }

    private static void Write(List<string[]> all)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        List<string> lines = new List<string>();
        foreach (string[] s in all)
        {
            lines.Add(string.Join(" ", s));
        }
        File.WriteAllLines(FilePath, lines);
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
