/*
 * Keeps the player's persisted state in Unity PlayerPrefs: flags and counters each under their own
 * key, plus a per-pack progression list held in memory and stored as Base64-encoded JSON under one
 * key. The constructor loads the list. InitPack fills it by pack id, and most level queries go
 * through the pack in LastPlayedPackId, so InitPack must run for a pack before that pack's
 * progress is kept. Save writes the list back and flushes PlayerPrefs. Progress lists from
 * elsewhere are merged in by keeping the larger value of each stat. Counter increments also go to
 * achievements, and UserDataUpdatedAction tells listeners about unlocks and merges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.Pack;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class UserDataController
    {
        public const int MaxPercent = 100;

        /// <summary>
        /// Keys under which each value is stored in PlayerPrefs; renaming one leaves values saved
        /// under the old key unread.
        /// </summary>
        protected const string TrailerString = "Trailer";
        protected const string Music = "Music";
        protected const string Sound = "Sound";
        protected const string Rate = "RatePopup";
        protected const string DieCountString = "DieCount";
        protected const string SwitchCountString = "SwitchCount";
        protected const string SwitchCountInTheAirString = "SwitchCountInTheAir";
        protected const string JumpCountString = "JumpCount";
        protected const string CoinsString = "Coins";
        protected const string RoofbotCrossPromoString = "RoofbotCrossPromo";
        protected const string ReviveFreeString = "ReviveFree";
        protected const string PremiumString = "Premium";
        protected const string RemoveAdstring = "RemoveAds";
        protected const string PopupTutorialHedgehogJumptring = "PopupTutorialHedgehogJump";

        /// <summary>
        /// Keys for the current pack id and for the encoded progression list.
        /// </summary>
        protected const string LastPlayedPackIdString = "LastPlayedPackId";
        protected const string PackProgressionString = "ProgressionListString";

        /// <summary>
        /// Number of packs, set from outside; IsLastPack and GotoNextPack use it to bound pack ids.
        /// </summary>
        public int PackMaxCount { get; set; }

        /// <summary>
        /// Raised after a level unlock and after a merge of outside progress that completes; may be
        /// null, so callers check before invoking.
        /// </summary>
        public Action UserDataUpdatedAction;

        /// <summary>
        /// Shared controllers used here for analytics, achievements and the premium availability
        /// check.
        /// </summary>
        protected GeneralController _controllers;
        /// <summary>
        /// Indexed by pack id rather than by insertion order; slots for packs not yet initialised
        /// hold null.
        /// </summary>
        protected List<PackProgression> _packProgressionList;

        public UserDataController(GeneralController controllers)
        {
            _controllers = controllers;

            // Any failure while decoding or parsing stored progress leaves an empty list instead
            // of throwing out of the constructor.
            try
            {
                _packProgressionList = DeserializePackProgression(PlayerPrefs.GetString(PackProgressionString, string.Empty));
            }
            catch (Exception)
            {
                _packProgressionList = new List<PackProgression>();
            }
        }

        /// <summary>
        /// Booleans are stored as 1 or 0; this setter flushes to disk at once, while the other flag
        /// setters wait for a later PlayerPrefs.Save.
        /// </summary>
        public virtual bool IsTrailerShown
        {
            get { return 1 == PlayerPrefs.GetInt(TrailerString, 0); }
            set
            {
                PlayerPrefs.SetInt(TrailerString, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Defaults to pack 0 when never set; changed by InitPack and GotoNextPack.
        /// </summary>
        public virtual int LastPlayedPackId
        {
            get { return PlayerPrefs.GetInt(LastPlayedPackIdString, 0); }
            protected set { PlayerPrefs.SetInt(LastPlayedPackIdString, value); }
        }

        /// <summary>
        /// Counters default to 0; the setters are protected, so changes go through the increment
        /// methods, which also update achievements.
        /// </summary>
        public virtual int DieCount
        {
            get { return PlayerPrefs.GetInt(DieCountString, 0); }
            protected set { PlayerPrefs.SetInt(DieCountString, value); }
        }

        public virtual int JumpCount
        {
            get { return PlayerPrefs.GetInt(JumpCountString, 0); }
            protected set { PlayerPrefs.SetInt(JumpCountString, value); }
        }

        public virtual int SwitchCount
        {
            get { return PlayerPrefs.GetInt(SwitchCountString, 0); }
            protected set { PlayerPrefs.SetInt(SwitchCountString, value); }
        }

        public virtual int SwitchCountInTheAir
        {
            get { return PlayerPrefs.GetInt(SwitchCountInTheAirString, 0); }
            protected set { PlayerPrefs.SetInt(SwitchCountInTheAirString, value); }
        }

        public virtual int Coins
        {
            get
            {
                // -1 marks a key that was never written: the first read seeds the starting balance
                // and reports it to analytics, so a fresh install reads 100.
                if (PlayerPrefs.GetInt(CoinsString, -1) == -1)
                {
                    PlayerPrefs.SetInt(CoinsString, EconomyController.CoinsInitialCount);
                    _controllers.Analytics.TrackVirtualEconomyBalanceForInstall(EconomyController.CoinsInitialCount);
                }
                return PlayerPrefs.GetInt(CoinsString, EconomyController.CoinsInitialCount);
            }
            protected set { PlayerPrefs.SetInt(CoinsString, value); }
        }

        public virtual bool IsPremiumVersion
        {
            get { return 1 == PlayerPrefs.GetInt(PremiumString, 0); }
            set { PlayerPrefs.SetInt(PremiumString, value ? 1 : 0); }
        }

        public virtual bool NoAdsBought
        {
            get { return 1 == PlayerPrefs.GetInt(RemoveAdstring, 0); }
            set { PlayerPrefs.SetInt(RemoveAdstring, value ? 1 : 0); }
        }

        /// <summary>
        /// Sound and music default to on (1) when never set, unlike the other flags.
        /// </summary>
        public virtual bool IsSoundOn
        {
            get { return 1 == PlayerPrefs.GetInt(Sound, 1); }
            set { PlayerPrefs.SetInt(Sound, value ? 1 : 0); }
        }

        public virtual bool IsMusicOn
        {
            get { return 1 == PlayerPrefs.GetInt(Music, 1); }
            set { PlayerPrefs.SetInt(Music, value ? 1 : 0); }
        }

        public virtual bool IsRatePopupShown
        {
            get { return 1 == PlayerPrefs.GetInt(Rate, 0); }
            set { PlayerPrefs.SetInt(Rate, value ? 1 : 0); }
        }

        public virtual bool IsRoofbotCrossPromoButtonPressed
        {
            get { return 1 == PlayerPrefs.GetInt(RoofbotCrossPromoString, 0); }
            set { PlayerPrefs.SetInt(RoofbotCrossPromoString, value ? 1 : 0); }
        }

        public virtual bool IsFreeReviveShown
        {
            get { return 1 == PlayerPrefs.GetInt(ReviveFreeString, 0); }
            set { PlayerPrefs.SetInt(ReviveFreeString, value ? 1 : 0); }
        }

        /// <summary>
        /// A count rather than a flag, stored as a plain int.
        /// </summary>
        public virtual int PopupTutorialHedgehogShownCount
        {
            get { return PlayerPrefs.GetInt(PopupTutorialHedgehogJumptring, 0); }
            set { PlayerPrefs.SetInt(PopupTutorialHedgehogJumptring, value); }
        }

        public virtual void Init()
        {
        }


        /// <summary>
        /// Reverses SerializePackProgression (Base64, then UTF-8 JSON, then list); a null parse
        /// result becomes an empty list, while malformed Base64 or JSON throws to the caller.
        /// </summary>
        protected List<PackProgression> DeserializePackProgression(string packProgressionString)
        {
            var packProgressionJson = Base64Decode(packProgressionString);
            var result = JsonConvert.DeserializeObject<List<PackProgression>>(packProgressionJson);
            return result ?? new List<PackProgression>();
        }

        /// <summary>
        /// Merges progress lists from other sources into the local one; an empty input list returns
        /// before anything is saved or raised.
        /// </summary>
        protected void MergeDeserializePackProgressionByList(List<string> packProgressionStringList)
        {
            if (packProgressionStringList.Count == 0)
            {
                return;
            }
            try
            {
                // Each string is merged into the current list in turn, so the result keeps the
                // highest values across local data and every entry.
                foreach (var packProgressionString in packProgressionStringList)
                {
                    var serverPackProgressionList = DeserializePackProgression(packProgressionString);
                    _packProgressionList = GetSyncProgress(serverPackProgressionList);
                }

                // Saving and notifying run only when every entry merged; a throw skips both but
                // keeps in memory the entries merged before it.
                SaveInServer();

                if (null != UserDataUpdatedAction)
                {
                    UserDataUpdatedAction();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// JSON, then Base64 over UTF-8, the format DeserializePackProgression reads back.
        /// </summary>
        protected string SerializePackProgression()
        {
            var result = JsonConvert.SerializeObject(_packProgressionList);
            return Base64Encode(result);
        }

        private static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        private static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }



        public bool UnlockNextLevel()
        {
            // Works on the last played pack: with last unlocked level 4 and 4 not the last level,
            // level 5 is unlocked, the list saved and listeners told; on the last level nothing
            // changes and false is returned.
            var currentLevelId = GetPackLastUnlockLevelId();
            if (!IsLastLevel(currentLevelId))
            {
                var nextLevelId = ++currentLevelId;
                SetLevelUnlocked(nextLevelId);
                Save();

                if (null != UserDataUpdatedAction)
                {
                    UserDataUpdatedAction();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Always reports success; Save also flushes PlayerPrefs, which writes the new balance to
        /// disk.
        /// </summary>
        public virtual bool AddCoins(int count)
        {
            Coins += count;
            Save();
            return true;
        }

        public virtual bool DenudeCoins(int count)
        {
            // A deduction that would leave a negative balance is refused and returns false.
            if (CanDenudeCoins(count))
            {
                Coins -= count;
                return true;
            }
            return false;
        }

        public virtual bool CanDenudeCoins(int coins)
        {
            // Example: a balance of 30 allows spending 25 (30 - 25 = 5) but not 35.
            return (Coins - coins) >= 0;
        }

        /// <summary>
        /// Returns the stored entry for packId, or, when the slot is out of range or null, a new
        /// default entry (15 levels, last unlocked level 1) that is not added to the list.
        /// </summary>
        private PackProgression GetPackProgression(int packId)
        {
            if (_packProgressionList.ElementAtOrDefault(packId) != null)
            {
                return _packProgressionList[packId];
            }

            return new PackProgression(packId, 15, 1);
        }

        protected List<PackProgression> GetSyncProgress(List<PackProgression> serverPackProgressionList)
        {
            var packProgressionList = new List<PackProgression>();
            // Walks to the end of the longer list; where only one side has an entry it is taken as
            // is, and where both do they are merged. Example: 2 local and 3 server entries give 3,
            // the third taken from the server.
            for (var packProgressionCounter = 0; packProgressionCounter < Math.Max(_packProgressionList.Count, serverPackProgressionList.Count); packProgressionCounter++)
            {
                var resultPackProgression = _packProgressionList.ElementAtOrDefault(packProgressionCounter) == null || serverPackProgressionList.ElementAtOrDefault(packProgressionCounter) == null
                    ? (_packProgressionList.ElementAtOrDefault(packProgressionCounter) != null ? _packProgressionList[packProgressionCounter] : serverPackProgressionList.ElementAtOrDefault(packProgressionCounter))
                    : GetSyncPackProgression(_packProgressionList[packProgressionCounter], serverPackProgressionList[packProgressionCounter]);

                // Indices rise by one each pass, so inserting at the counter appends.
                packProgressionList.Insert(packProgressionCounter, resultPackProgression);
            }
            return packProgressionList;
        }

        /// <summary>
        /// Merges the cloud pack into localPack in place and returns it: the larger last unlocked
        /// level, attempt count, die count and distances win, and a level counts as unlocked if
        /// either side has it unlocked.
        /// </summary>
        private static PackProgression GetSyncPackProgression(PackProgression localPack, PackProgression cloudPack)
        {
            localPack.LastUnlockedLevelId = Math.Max(localPack.LastUnlockedLevelId, cloudPack.LastUnlockedLevelId);
            var localProgressionList = localPack.LevelProgressionList;
            var cloudProgressionList = cloudPack.LevelProgressionList;
            localPack.CheckLevelsCountChanges(cloudPack.LevelCount);
            var maxCount = Math.Max(localPack.LevelCount, cloudPack.LevelCount);
            for (var i = 0; i < maxCount; i++)
            {
                // Where one list lacks index i, the other side's entry stands in, so comparing
                // that entry with itself leaves it unchanged.
                var localProgress = (localProgressionList.ElementAtOrDefault(i) != null ? localProgressionList[i] : cloudProgressionList[i]);
                var cloudProgress = (cloudProgressionList.ElementAtOrDefault(i) != null ? cloudProgressionList[i] : localProgressionList[i]);

                localProgress.AttemptCount = Math.Max(localProgress.AttemptCount, cloudProgress.AttemptCount);
                localProgress.DieCount = Math.Max(localProgress.DieCount, cloudProgress.DieCount);
                localProgress.PassedDistancePercent = Math.Max(localProgress.PassedDistancePercent, cloudProgress.PassedDistancePercent);
                localProgress.PassedDistance = Math.Max(localProgress.PassedDistance, cloudProgress.PassedDistance);
                localProgress.IsUnlocked = localProgress.IsUnlocked || cloudProgress.IsUnlocked;
            }
            return localPack;
        }

        public virtual void DeleteData()
        {
            // Memory is cleared first, then PlayerPrefs.DeleteAll, then Save writes the empty list
            // back; afterwards Coins reads as never set, so the starting balance is seeded and
            // reported again.
            _packProgressionList = new List<PackProgression>();
            PlayerPrefs.DeleteAll();
            Save();
        }

        public virtual void InitPack(int packId, int levelCount, int lastUnlockLevelId)
        {
            // Creates the entry for packId if missing, padding the list with null slots: with 1
            // entry and packId 3, slots 1 and 2 become null and slot 3 gets the new entry; an
            // existing entry keeps its progress, and levelCount and lastUnlockLevelId only seed a
            // new one.
            if (_packProgressionList.ElementAtOrDefault(packId) == null)
            {
                var newPackProgression = new PackProgression(packId, levelCount, lastUnlockLevelId);
                while (_packProgressionList.Count <= packId)
                {
                    _packProgressionList.Add(null);
                }
                _packProgressionList[packId] = newPackProgression;
            }
            // Runs on every call, for new and existing entries, before packId becomes the last
            // played pack.
            _packProgressionList[packId].CheckLevelsCountChanges(levelCount);
            _packProgressionList[packId].InitControllers(this, _controllers);
            LastPlayedPackId = packId;
        }

        public virtual int GetLastPlayedLevelId()
        {
            return GetLastPlayedLevelId(LastPlayedPackId);
        }

        public virtual int GetLastPlayedLevelId(int packId)
        {
            var packProgression = GetPackProgression(packId);
            return packProgression.LastPlayedLevelId;
        }

        public virtual void SetLastPlayedLevel(int levelId)
        {
            // Like the level methods below, this acts on the pack in LastPlayedPackId and works on
            // a default entry that is not kept if InitPack has not run for that pack.
            var packProgression = GetPackProgression(LastPlayedPackId);
            packProgression.LastPlayedLevelId = levelId;
        }

        public virtual void IncrementPlayedLevelAttemptCount()
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            packProgression.IncrementLevelAttemptCount();
        }

        public virtual int GetLevelAttemptCount()
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            return packProgression.GetLevelAttemptCount();
        }

        public virtual int GetLevelAttemptCount(int levelId)
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            return packProgression.GetLevelAttemptCount(levelId);
        }

        public virtual void IncrementLevelDieCount()
        {
            // Updates the global die counter and its achievements before the pack's per-level
            // count.
            IncrementDieCount();
            var packProgression = GetPackProgression(LastPlayedPackId);
            packProgression.IncrementLevelDieCount();
        }

        private void IncrementDieCount()
        {
            DieCount++;
            _controllers.Achievements.IncrementDieAchievements(1);
        }

        public virtual int GetLevelDieCount()
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            return packProgression.GetLevelDieCount();
        }

        public virtual int GetLevelDieCount(int levelId)
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            return packProgression.GetLevelDieCount(levelId);
        }

        public virtual float GetLevelPassedDistance()
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            return packProgression.GetLevelPassedDistance();
        }

        public virtual int GetLevelPassedDistancePercent()
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            return packProgression.GetLevelPassedDistancePercent();
        }

        public virtual int GetLevelPassedDistancePercent(int levelId)
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            return packProgression.GetLevelPassedDistancePercent(levelId);
        }

        public virtual void SetLevelPassedDistancePercent(int levelId, int currentPassedDistancePercent, float currentPassedDistance)
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            packProgression.SetLevelPassedDistancePercent(levelId, currentPassedDistancePercent, currentPassedDistance);
        }

        public virtual bool IsLevelPassed()
        {
            // Checks the last played level of the last played pack.
            return IsLevelPassed(GetLastPlayedLevelId());
        }

        public virtual bool IsLevelPassed(int levelId)
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            return packProgression.IsLevelPassed(levelId);
        }

        public virtual bool IsLevelUnlocked(int levelId)
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            return packProgression.IsLevelUnlocked(levelId);
        }

        public virtual void SetLevelUnlocked(int levelId)
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            packProgression.SetLevelUnlocked(levelId);
        }

        public virtual int GetPackLastUnlockLevelId()
        {
            return GetPackLastUnlockLevelId(LastPlayedPackId);
        }

        public virtual int GetPackLastUnlockLevelId(int packId)
        {
            var packProgression = GetPackProgression(packId);
            return packProgression.LastUnlockedLevelId;
        }

        public virtual bool IsLastLevel()
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            return packProgression.IsLastLevel();
        }

        public virtual bool IsLastLevel(int levelId)
        {
            var packProgression = GetPackProgression(LastPlayedPackId);
            return packProgression.IsLastLevel(levelId);
        }

        public virtual bool IsLastPack()
        {
            return IsLastPack(LastPlayedPackId);
        }

        public virtual bool IsLastPack(int packId)
        {
            // With PackMaxCount 5, pack 4 is the last.
            return packId == PackMaxCount - 1;
        }

        public virtual void GotoNextPack()
        {
            // Stops at the last pack: with PackMaxCount 5 and pack 4 current, nothing changes.
            if (LastPlayedPackId >= PackMaxCount - 1)
            {
                return;
            }
            Debug.Log(LastPlayedPackId + " " + PackMaxCount);
            LastPlayedPackId++;
        }

        public virtual void IncreaseJumpCount(int count)
        {
            // Zero or negative counts are ignored, so neither the counter nor the achievements
            // move.
            if (count <= 0)
            {
                return;
            }
            JumpCount += count;
            _controllers.Achievements.IncrementJumpAchievements(count);
        }

        public virtual void IncreaseAirSwitchCount(int count)
        {
            if (count <= 0)
            {
                return;
            }
            SwitchCountInTheAir += count;
            _controllers.Achievements.IncrementAirSwitchAchievements(count);
        }

        public virtual void IncreaseSwitchCount(int count)
        {
            if (count <= 0)
            {
                return;
            }
            SwitchCount += count;
            _controllers.Achievements.IncrementSwitchAchievements(count);
        }

        public bool IsCanUnlockLevel(int levelId)
        {
            // Every level may be unlocked when premium is not offered or is owned; otherwise only
            // level ids below 4, so level 3 may and level 4 may not.
            if (!_controllers.Application.IsPremiumVersionAvailable() || IsPremiumVersion)
            {
                return true;
            }

            if (levelId < 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The base version stores progress locally only, through Save.
        /// </summary>
        public virtual void SaveInServer()
        {
            Save();
        }

        public virtual void Save()
        {
            // Returns early when the list is null; otherwise writes the encoded list and flushes
            // every pending PlayerPrefs change, including counters set since the last flush.
            if (null == _packProgressionList)
            {
                return;
            }
            var packProgressionString = SerializePackProgression();
            PlayerPrefs.SetString(PackProgressionString, packProgressionString);
            PlayerPrefs.Save();
        }
    }
}
