/*
 * Maps gameplay counts and level completions to platform achievements. Each public method picks
 * ids from AchievementsId with a target count, and private helpers branch on Application.platform
 * to Game Center on iOS or Google Play on Android, doing nothing on other platforms. The id holder
 * is created in Start, so the public methods need Start to have run. Platinum is submitted only
 * when every level-complete achievement and the four top-tier ones already report unlocked.
 */
using System;
using UnityEngine;
using SA.Pattern;

namespace Assets._Scripts.GameServices
{
    public class AchievementsController : MonoBehaviour
    {
        private AchievementsId _achievementsId;

        private void Start()
        {
            _achievementsId = new AchievementsId();
        }

        public void LoadGooglePlay()
        {
            // The handler is removed before it is added so repeated loads attach it once.
            GooglePlayManager.ActionAchievementsLoaded -= OnAchivmentsLoaded;
            GooglePlayManager.ActionAchievementsLoaded += OnAchivmentsLoaded;
            Singleton<GooglePlayManager>.Instance.LoadAchievements();
        }

        /// <summary>
        /// Detaches itself after the first load. The result is not inspected.
        /// </summary>
        private void OnAchivmentsLoaded(GooglePlayResult result)
        {
            GooglePlayManager.ActionAchievementsLoaded -= OnAchivmentsLoaded;
        }

        /// <summary>
        /// The achievements UI is requested first, and a dialog follows if Google Play is not
        /// connected.
        /// </summary>
        public void Show()
        {
            Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
            if (!Singleton<GooglePlayConnection>.Instance.IsConnected)
            {
                AndroidDialog.Create("Google Play Services", "Player Not Signed In", "Ok", string.Empty);
            }
        }

        public void Reset()
        {
            Singleton<UM_GameServiceManager>.Instance.ResetAchievements();
        }

        /// <summary>
        /// iOS counts an achievement as unlocked only at exactly 100 percent progress. Android
        /// checks the unlocked state. Unknown ids and other platforms return false.
        /// </summary>
        private bool IsAchievementUnlocked(string achievementId)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    GK_AchievementTemplate ios_Achiev = GameCenterManager.GetAchievement(achievementId);
                    if (ios_Achiev == null)
                    {
                        return false;
                    }
                    return ios_Achiev.Progress == 100f;
                case RuntimePlatform.Android:
                    GPAchievement gp_Achiev = Singleton<GooglePlayManager>.Instance.GetAchievement(achievementId);
                    if (gp_Achiev == null)
                    {
                        return false;
                    }
                    return gp_Achiev.State == GPAchievementState.STATE_UNLOCKED;
            }
            return false;
        }

        private void UnlockAchievement(string achievementId)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    GameCenterManager.SubmitAchievement(100, achievementId, true);
                    break;
                case RuntimePlatform.Android:
                    Singleton<GooglePlayManager>.Instance.UnlockAchievementById(achievementId);
                    break;
            }
        }

        private void IncrementAchievement(string achievementId, int count, int unlockedCount)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    // Integer division runs before the float conversion. For example, 37 of 100
                    // gives 37, and 1 of 250 gives 0. Android instead sends the count itself as an
                    // increment.
                    float progress = count * 100 / unlockedCount;
                    GameCenterManager.SubmitAchievement(progress, achievementId, true);
                    break;
                case RuntimePlatform.Android:
                    Singleton<GooglePlayManager>.Instance.IncrementAchievementById(achievementId, count);
                    break;
            }

        }

        public void IncrementDieAchievements(int count)
        {
            // Any death unlocks Die1, and the same count advances Die100.
            UnlockAchievement(_achievementsId.Die1);
            IncrementAchievement(_achievementsId.Die100, count, 100);
        }

        public void IncrementSwitchAchievements(int count)
        {
            IncrementAchievement(_achievementsId.Switch250, count, 250);
            IncrementAchievement(_achievementsId.Switch500, count, 500);
            IncrementAchievement(_achievementsId.Switch1000, count, 1000);
        }

        public void IncrementAirSwitchAchievements(int count)
        {
            IncrementAchievement(_achievementsId.Airswitch50, count, 50);
        }

        public void IncrementJumpAchievements(int count)
        {
            IncrementAchievement(_achievementsId.Jump100, count, 100);
            IncrementAchievement(_achievementsId.Jump200, count, 200);
            IncrementAchievement(_achievementsId.Jump300, count, 300);
        }

        public void UnlockCompleteLevelAchievement(int levelId)
        {
            // Levels 0 and 1 have no achievement. Level 2 maps to index 0, so level 5 maps to
            // index 3.
            if (levelId <= 1)
                return;

            int index = levelId - 2;
            string achievementId = _achievementsId.CompleteLevelList[index];
            UnlockAchievement(achievementId);
        }

        public void UnlockPlatinumAchievement()
        {
            // Skips the unlock checks once platinum is already unlocked.
            if (IsAchievementUnlocked(_achievementsId.Platinum))
            {
                return;
            }
            if (IsAllAchievementsAreUnlocked())
            {
                UnlockAchievement(_achievementsId.Platinum);
            }

        }

        private bool IsAllAchievementsAreUnlocked()
        {
            bool isAllLevelCompleteAchievementUnlocked = IsAllLevelCompleteAchievementUnlocked();
            // Uses the highest tier of each series, so the lower tiers are not checked.
            bool isAllOtherAchievementUnlocked = IsAchievementUnlocked(_achievementsId.Airswitch50)
                                                 && IsAchievementUnlocked(_achievementsId.Switch1000)
                                                 && IsAchievementUnlocked(_achievementsId.Die100)
                                                 && IsAchievementUnlocked(_achievementsId.Jump300);
            return isAllLevelCompleteAchievementUnlocked && isAllOtherAchievementUnlocked;
        }

        private bool IsAllLevelCompleteAchievementUnlocked()
        {
            for (int i = 0; i < _achievementsId.CompleteLevelList.Length; i++)
            {
                string achievementId = _achievementsId.CompleteLevelList[i];
                if (!IsAchievementUnlocked(achievementId))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
