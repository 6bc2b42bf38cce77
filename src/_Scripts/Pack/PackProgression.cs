/*
 * Holds one pack's per-level progress: one LevelProgression entry per level with attempts, deaths,
 * best distance and an unlock flag, plus the last unlocked and last played level ids. Methods
 * called without a level id act on LastPlayedLevelId. Recording a distance pays the level reward
 * and keeps only improvements. When a level reaches UserDataController.MaxPercent, it also reports
 * the achievement and leaderboard score, may unlock the next level and saves to the server.
 * InitControllers must be called before recording distances, since that path uses both
 * controllers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.Data;
using Assets._Scripts.Level;
using UnityEngine;

namespace Assets._Scripts.Pack
{
    public class PackProgression
    {
        public PackProgression(int id, int levelCount, int lastUnlockLevelId)
        {
            Id = id;
            LevelCount = levelCount;
            // This must be set before Init, because CreateLevelProgression reads it to decide
            // which entries start unlocked.
            LastUnlockedLevelId = lastUnlockLevelId;
            LastPlayedLevelId = 0;
            Init();
        }

        public int Id { get; protected set; }
        public int LevelCount { get; protected set; }
        public int LastUnlockedLevelId { get; set; }
        public int LastPlayedLevelId { get; set; }
        public Action<int, int, string> WrongLevelIdAction;
        public List<LevelProgression> LevelProgressionList;
        private UserDataController _userDataController;
        private GeneralController _controllers;

        private void Init()
        {
            LevelProgressionList = new List<LevelProgression>(LevelCount);
            // Entries are created in id order, so list index equals level id; with
            // lastUnlockLevelId 2, levels 0 to 2 start unlocked.
            for (int i = 0; i < LevelCount; i++)
            {
                LevelProgression level = CreateLevelProgression(i);
                LevelProgressionList.Insert(i, level);
            }
        }

        public void CheckLevelsCountChanges(int levelCount)
        {
            // The pack only grows: new levels get fresh entries, unlocked only if their id is at
            // most LastUnlockedLevelId, while a smaller count leaves both the list and LevelCount
            // unchanged.
            if (LevelProgressionList.Count < levelCount)
            {
                LevelCount = levelCount;
                for (int i = LevelProgressionList.Count; i < LevelCount; i++)
                {
                    var level = CreateLevelProgression(i);
                    LevelProgressionList.Add(level);
                }
            }
        }

        public void InitControllers(UserDataController userDataController, GeneralController controllers)
        {
            _userDataController = userDataController;
            _controllers = controllers;
        }

        public void IncrementLevelAttemptCount()
        {
            IncrementLevelAttemptCount(LastPlayedLevelId);
        }

        public void IncrementLevelAttemptCount(int levelId)
        {
            LevelProgression level = GetLevelProgression(levelId);
            level.AttemptCount++;
        }

        public void IncrementLevelDieCount()
        {
            IncrementLevelDieCount(LastPlayedLevelId);
        }

        public void IncrementLevelDieCount(int levelId)
        {
            LevelProgression level = GetLevelProgression(levelId);
            level.DieCount++;
        }

        public void SetLevelPassedDistancePercent(int currentPassedDistancePercent, float currentPassedDistance)
        {
            SetLevelPassedDistancePercent(LastPlayedLevelId, currentPassedDistancePercent, currentPassedDistance);
        }

        public void SetLevelPassedDistancePercent(int levelId, int currentPassedDistancePercent,
            float currentPassedDistance)
        {
            // An out-of-range id still goes through the steps below but leaves LastPlayedLevelId
            // as it was, so the later unlock check looks at that earlier level.
            if (levelId < LevelCount)
            {
                LastPlayedLevelId = levelId;
            }

            LevelProgression level = GetLevelProgression(levelId);
            bool isCompleted = UserDataController.MaxPercent.Equals(currentPassedDistancePercent);
            // The reward call runs on every report, before the improvement check, and is told
            // whether this run completed the level and whether the level was already passed.
            _controllers.Economy.CompleteLevelReward(isCompleted, IsLevelPassed(level.Id), level.Id);

            // Only a better percentage is stored: with 60 saved, a report of 40 or 60 returns here
            // without unlocking or saving.
            if (currentPassedDistancePercent <= level.PassedDistancePercent)
                return;
            level.PassedDistancePercent = currentPassedDistancePercent;
            level.PassedDistance = currentPassedDistance;
            UnlockNextLevel();
        }

        private void UnlockNextLevel()
        {
            LevelProgression level = GetLevelProgression(LastPlayedLevelId);

            // Nothing is reported or saved unless the last played level is at MaxPercent.
            if (!UserDataController.MaxPercent.Equals(level.PassedDistancePercent))
                return;
            _controllers.Achievements.UnlockCompleteLevelAchievement(LastPlayedLevelId);
            _controllers.Leaderboard.SubmitCompleteLevelScore(LastPlayedLevelId, level.AttemptCount);

            // The next level unlocks only when the completed level is the furthest unlocked one, a
            // next level exists and UserDataController allows it; of 5 levels with
            // LastUnlockedLevelId 2, completing level 2 opens level 3, while replaying level 1
            // does not.
            if (level.Id.Equals(LastUnlockedLevelId) && LastUnlockedLevelId + 1 < LevelCount &&
                _userDataController.IsCanUnlockLevel(LastUnlockedLevelId + 1))
            {
                LastUnlockedLevelId += 1;
                LevelProgression nextLevel = GetLevelProgression(LastUnlockedLevelId);
                nextLevel.IsUnlocked = true;
            }

            _userDataController.SaveInServer();
        }

        public float GetLevelPassedDistance()
        {
            return GetLevelPassedDistance(LastPlayedLevelId);
        }

        public float GetLevelPassedDistance(int levelId)
        {
            LevelProgression level = GetLevelProgression(levelId);
            return level.PassedDistance;
        }

        public bool IsLastLevel()
        {
            return IsLastLevel(LastPlayedLevelId);
        }

        public bool IsLastLevel(int levelId)
        {
            // Ids are zero-based, so with a LevelCount of 5 only id 4 counts as last.
            return levelId.Equals(LevelCount - 1);
        }

        public int GetLevelAttemptCount()
        {
            return GetLevelAttemptCount(LastPlayedLevelId);
        }

        public int GetLevelAttemptCount(int levelId)
        {
            LevelProgression level = GetLevelProgression(levelId);
            return level.AttemptCount;
        }

        public int GetLevelDieCount()
        {
            return GetLevelDieCount(LastPlayedLevelId);
        }

        public int GetLevelDieCount(int levelId)
        {
            LevelProgression level = GetLevelProgression(levelId);
            return level.DieCount;
        }

        public int GetLevelPassedDistancePercent()
        {
            return GetLevelPassedDistancePercent(LastPlayedLevelId);
        }

        public int GetLevelPassedDistancePercent(int levelId)
        {
            LevelProgression level = GetLevelProgression(levelId);
            return level.PassedDistancePercent;
        }

        public bool IsLevelPassed(int levelId)
        {
            LevelProgression level = GetLevelProgression(levelId);
            return UserDataController.MaxPercent.Equals(level.PassedDistancePercent);
        }

        public bool IsLevelUnlocked(int levelId)
        {
            LevelProgression level = GetLevelProgression(levelId);
            return level.IsUnlocked;
        }

        public void SetLevelUnlocked(int levelId)
        {
            LevelProgression level = GetLevelProgression(levelId);
            level.IsUnlocked = true;

            // LastUnlockedLevelId only moves up, so unlocking an earlier level leaves it
            // unchanged.
            if (levelId > LastUnlockedLevelId)
            {
                LastUnlockedLevelId = levelId;
            }
        }

        private LevelProgression CreateLevelProgression(int levelId)
        {
            var levelProgression = new LevelProgression
            {
                Id = levelId,
                AttemptCount = 0,
                DieCount = 0,
                PassedDistancePercent = 0,
                IsUnlocked = levelId <= LastUnlockedLevelId
            };
            return levelProgression;
        }

        private LevelProgression GetLevelProgression(int levelId)
        {
            // Ids outside the list, negative ones included, get a new entry that is never added to
            // the list, so writes to it are lost and reads see zeros.
            return LevelProgressionList.ElementAtOrDefault(levelId) != null
                ? LevelProgressionList[levelId]
                : CreateLevelProgression(levelId);
        }
    }
}
