/*
 * Checks the game's rules beneath the UI: merging of conflicting cloud saves, pack unlocks and
 * best runs, the run's distance percentage, when the rate, cross-promotion and hedgehog popups may
 * show, the ad and rewarded-video cadence, coin rewards and purchases, swipe and arrow-key input,
 * localized level titles, and per-platform storage of user data. Most tests call controllers found
 * in the running scene and read results back through Data or through log lines counted in Output.
 * Conflicting saves are built by SavedGame and handed to the Google Play conflict callback by
 * Conflict, the same path another device's save would take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets._Scripts;
using Assets._Scripts.Control;
using Assets._Scripts.Data;
using Assets._Scripts.Level;
using Assets._Scripts.Pack;
using Assets._Scripts.Popup;
using Assets._Scripts.Util;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RulesTests : GameTest
    {
        /// <summary>A saved progression as the game writes it: the packs' json in base64.</summary>
        internal static string SavedGame(params PackProgression[] packs)
        {
            // The whole array is serialized, so a save is one JSON array of packs.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(packs)));
        }

        private static GP_Snapshot Snapshot(string description)
        {
            // The save string travels in meta.Description; the title is fixed.
            GP_Snapshot snapshot = new GP_Snapshot();
            snapshot.meta.Title = "save";
            snapshot.meta.Description = description;
            return snapshot;
        }

        /// <summary>Google Play reports a conflict between these two saves, as another device's save would; the game merges them.</summary>
        private static void Conflict(string save, string conflictingSave)
        {
            // Calls the manager's conflict callback directly, as the plugin would.
            GooglePlaySavedGamesManager.ActionConflict(new GP_SnapshotConflict
            {
                Snapshot = Snapshot(save),
                ConflictingSnapshot = Snapshot(conflictingSave)
            });
            // The wait lets the game finish merging before the assertions read Data.
            Wait(1);
        }

        [Fact]
        public void ConflictingSavesMergeToTheBestOfBoth()
        {
            // Local state: level 0 with five attempts and a best of 60 percent, and level 1
            // unlocked.
            Data.SetLastPlayedLevel(0);
            for (int i = 0; i < 5; i++)
            {
                Data.IncrementPlayedLevelAttemptCount();
            }
            Data.SetLevelPassedDistancePercent(0, 60, 24f);
            Data.SetLevelUnlocked(1);

            // The arguments read as pack id, level count and last unlocked level id, as the
            // assertions on GetPackLastUnlockLevelId and LevelProgressionList.Count show.
            PackProgression cloud = new PackProgression(0, 5, 2);
            cloud.LevelProgressionList[4].PassedDistancePercent = 70; // a level this install doesn't have yet
            LevelProgression level = cloud.LevelProgressionList[0];
            level.AttemptCount = 2;
            level.DieCount = 3;
            level.PassedDistancePercent = 40;
            level.PassedDistance = 16f;
            cloud.LevelProgressionList[1].IsUnlocked = false;

            // The first save also has pack 1, the second has pack 0 only.
            Conflict(SavedGame(cloud, new PackProgression(1, 4, 3)), SavedGame(new PackProgression(0, 4, 0)));

            // Each counter keeps the higher side: attempts 5 over 2, deaths 3 over none, percent
            // 60 over 40.
            Assert.Equal(5, Data.GetLevelAttemptCount(0));
            Assert.Equal(3, Data.GetLevelDieCount(0));
            Assert.Equal(60, Data.GetLevelPassedDistancePercent(0));
            // Level 1 stays unlocked although the cloud marks it locked; level 2 comes from the
            // cloud's last unlocked id 2.
            Assert.True(Data.IsLevelUnlocked(1));
            Assert.True(Data.IsLevelUnlocked(2));
            Assert.False(Data.IsLevelUnlocked(3));
            Assert.Equal(2, Data.GetPackLastUnlockLevelId(0));
            // Pack 1 exists only in the first save and is added with its last unlocked id 3.
            Assert.Equal(3, Data.GetPackLastUnlockLevelId(1));
            Assert.Equal(70, Data.GetLevelPassedDistancePercent(4));

            // A later conflict in the same run is merged too.
            Conflict(SavedGame(new PackProgression(0, 4, 3)), SavedGame(new PackProgression(0, 4, 0)));
            Assert.True(Data.IsLevelUnlocked(3));
        }

        [Fact]
        public void APackSetUpBeforeThePackBeforeItKeepsItsPlaceThroughASync()
        {
            // Pack 2 is set up while pack 1 doesn't exist yet.
            Data.InitPack(2, 4, 3);
            Conflict(SavedGame(new PackProgression(0, 4, 0)), SavedGame(new PackProgression(0, 4, 0)));
            Data.InitPack(1, 4, 0);
            // Pack 2 must still report 3 after both the sync and the later setup of pack 1.
            Assert.Equal(3, Data.GetPackLastUnlockLevelId(2));
            Assert.Equal(0, Data.GetPackLastUnlockLevelId(1));
        }

        [Fact]
        public void PackProgressionKeepsTheBestRunAndUnlocksOnlyFromTheLastUnlockedLevel()
        {
            PackProgression pack = new PackProgression(0, 4, 0);
            // Connects the pack to the scene's user data and GeneralController before any setter
            // runs.
            pack.InitControllers(Data.GetUserData(), Find<GeneralController>());

            pack.SetLevelPassedDistancePercent(0, 40, 16f);
            // A worse run doesn't overwrite the best: 40 percent and 16 units stay.
            pack.SetLevelPassedDistancePercent(0, 30, 12f);
            Assert.Equal(40, pack.GetLevelPassedDistancePercent(0));
            Assert.Equal(16f, pack.GetLevelPassedDistance(0));
            // A run below 100 percent unlocks nothing.
            Assert.False(pack.IsLevelUnlocked(1));

            pack.SetLevelPassedDistancePercent(0, 100, 40f);
            Assert.True(pack.IsLevelPassed(0));
            Assert.True(pack.IsLevelUnlocked(1));

            pack.SetLevelUnlocked(2);
            // Passing level 1 doesn't unlock level 3, because level 2, not level 1, is the last
            // unlocked.
            pack.SetLevelPassedDistancePercent(1, 100, 40f);
            Assert.Equal(2, pack.LastUnlockedLevelId);
            Assert.False(pack.IsLevelUnlocked(3));

            pack.SetLevelUnlocked(3);
            pack.SetLevelPassedDistancePercent(3, 100, 40f);
            // Passing the last of four levels keeps the last unlocked id at 3 and adds no fifth
            // entry.
            Assert.Equal(3, pack.LastUnlockedLevelId);
            Assert.Equal(4, pack.LevelProgressionList.Count);
        }

        [Fact]
        public void TheRunIsMeasuredFromTheLevelStartAndShownAs1To99Percent()
        {
            StartLevel(2);
            LevelController level = Find<LevelController>();
            // How far the level has already scrolled when the check begins.
            float scrolled = Math.Abs(GameObject.FindWithTag("Level").transform.position.x);

            Assert.Equal(40f, level.LevelSize);
            // PassDistance adds the scrolled amount to its argument, giving scrolled + 2.
            Assert.Equal(scrolled + 2, level.PassDistance(2), 3);
            // Adding the scrolled amount gives 20 of a 40-unit level, which is 50 percent.
            Assert.Equal(50, level.PassDistancePercent(20 - scrolled));
            // The start works out to 0 percent and is raised to 1; the full 40 units would be 100
            // and is lowered to 99.
            Assert.Equal(1, level.PassDistancePercent(-scrolled));
            Assert.Equal(99, level.PassDistancePercent(40 - scrolled));
        }

        [Fact]
        public void TheRatePopupShowsAfterEvenLevelNumbersPastTheThirdUntilRated()
        {
            PopupController popups = Find<PopupController>();
            bool CanShow(int lastPlayed)
            {
                Data.SetLastPlayedLevel(lastPlayed);
                return popups.IsRatePopupCanShown();
            }

            // Level id 3 qualifies while 1 and 4 don't; once IsRatePopupShown is set, 3 is refused
            // too.
            Assert.False(CanShow(1));
            Assert.True(CanShow(3));
            Assert.False(CanShow(4));
            Data.IsRatePopupShown = true;
            Assert.False(CanShow(3));
        }

        [Fact]
        public void TheCrossPromoShowsAtTwentyDeathsPastTheTutorialsUntilPressed()
        {
            PopupController popups = Find<PopupController>();
            Data.SetLastPlayedLevel(2);
            for (int i = 0; i < 19; i++)
            {
                Data.IncrementLevelDieCount();
            }
            // Nineteen deaths fall short; the twentieth allows the popup.
            Assert.False(popups.IsCrossPromoPopupCanShown());
            Data.IncrementLevelDieCount();
            Assert.True(popups.IsCrossPromoPopupCanShown());

            // Level 1 is refused despite the deaths; back on level 2, the shown flag ends the
            // offer.
            Data.SetLastPlayedLevel(1);
            Assert.False(popups.IsCrossPromoPopupCanShown());
            Data.SetLastPlayedLevel(2);
            Data.IsRoofbotCrossPromoPopupShown = true;
            Assert.False(popups.IsCrossPromoPopupCanShown());
        }

        [Fact]
        public void TheHedgehogTipShowsFiveTimesBeforeLevelFive()
        {
            PopupController popups = Find<PopupController>();
            Data.SetLastPlayedLevel(5);
            Assert.False(popups.IsPopupTutorialHedgehogJumpCanBeShown());

            Data.SetLastPlayedLevel(4);
            for (int i = 0; i < 5; i++)
            {
                Assert.True(popups.IsPopupTutorialHedgehogJumpCanBeShown());
                // Each shown tip counts toward the limit of five, so a sixth check is refused.
                popups.ShowPopupTutorialHedgehogJump();
                Wait(0.5f);
            }
            Assert.False(popups.IsPopupTutorialHedgehogJumpCanBeShown());
        }

        private int Count(string line)
        {
            // Output accumulates through a test, so counts are running totals.
            return Output.ToString().Split('\n').Count(l => l.Contains(line));
        }

        [Fact]
        public void AnInterstitialShowsEveryThirdLossAndTheRemoveAdsOfferAfterTwoOnceInAGame()
        {
            AdController ads = Find<AdController>();
            ads.ShowAd(false);
            ads.ShowAd(true);
            Assert.Equal(0, Count("[Heyzap] show interstitial"));
            ads.ShowAd(true);
            Assert.Equal(1, Count("[Heyzap] show interstitial"));
            for (int i = 0; i < 3; i++)
            {
                ads.ShowAd(true);
            }
            Assert.Equal(2, Count("[Heyzap] show interstitial"));
            // The interstitials have reached the count for the remove-ads offer, but it stays
            // hidden outside a level.
            Assert.False(Find<PopupController>().IsSecondaryPopupShown()); // not in the intro

            StartLevel(2);
            for (int i = 0; i < 3; i++)
            {
                ads.ShowAd(true);
            }
            Assert.Equal(3, Count("[Heyzap] show interstitial"));
            // In a level, the same cadence brings up the remove-ads offer.
            Assert.True(Find<PopupController>().IsSecondaryPopupShown());

            // The offer comes again over the fail popup while the first offer is still up: it replaces that offer alone.
            Find<PopupController>().ShowPopupLevelFailed(33, 1);
            for (int i = 0; i < 6; i++)
            {
                ads.ShowAd(true);
            }
            Wait(0.5f);
            Assert.True(Shows("PopupLevelFail(Clone)"));
            // One remove-ads popup remains and the fail popup stays up underneath.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<PopupRemoveAdsController>());

            Data.NoAdsBought = true;
            for (int i = 0; i < 6; i++)
            {
                ads.ShowAd(true);
            }
            // With NoAdsBought set, the assertion expects the total to be 5 after six more calls.
            Assert.Equal(5, Count("[Heyzap] show interstitial"));
        }

        [Fact]
        public void TheReviveVideoIsOfferedAgainOnlyAfterTwoMoreDeaths()
        {
            AdController ads = Find<AdController>();
            // The video is offered until one has been shown.
            Assert.True(ads.IsPopupReviveButtonVideoAvailable());

            ads.ShowRewardedVideo();
            Assert.Equal(1, Count("[Heyzap] show rewarded video"));
            Assert.False(ads.IsPopupReviveButtonVideoAvailable());
            Data.NoAdsBought = true; // deaths count all the same
            ads.ShowAd(true);
            // One death isn't enough to offer it again; the second one is, even with ads removed.
            Assert.False(ads.IsPopupReviveButtonVideoAvailable());
            ads.ShowAd(true);
            Assert.True(ads.IsPopupReviveButtonVideoAvailable());
        }

        [Fact]
        public void ALevelPaysFiftyCoinsTheFirstTimeAndAFewOnAReplay()
        {
            EconomyController economy = Find<EconomyController>();
            // Returns the coins one CompleteLevelReward call adds.
            int Gain(bool passed, bool beenPassed, int level)
            {
                int before = Data.Coins;
                economy.CompleteLevelReward(passed, beenPassed, level);
                return Data.Coins - before;
            }

            // Level 1 pays nothing even on a first pass, and a failed run pays nothing.
            Assert.Equal(0, Gain(true, false, 1));
            Assert.Equal(0, Gain(false, false, 2));
            Assert.Equal(50, Gain(true, false, 2));

            // A hundred samples per level give the rare values room to appear, while the 90
            // percent bound keeps them rare.
            List<int> early = Enumerable.Range(0, 100).Select(_ => Gain(true, true, 5)).ToList();
            Assert.All(early, c => Assert.InRange(c, 1, 8)); // 1..5, rarely up to 3 more
            Assert.True(early.Count(c => c <= 5) >= 90);
            List<int> late = Enumerable.Range(0, 100).Select(_ => Gain(true, true, 6)).ToList();
            Assert.All(late, c => Assert.InRange(c, 2, 10)); // 5..10, rarely up to 3 less
            Assert.True(late.Count(c => c >= 5) >= 90);
        }

        [Fact]
        public void ConsumedCoinPacksAdd150_500_1000AndEndTheAds()
        {
            int coins = Data.Coins;
            int[] packs = { 150, 500, 1000 };
            for (int i = 0; i < 3; i++)
            {
                // Feeds a consumed purchase for each coin pack's product id, as the billing plugin
                // would.
                AndroidInAppPurchaseManager.ActionProductConsumed(new BillingResult
                {
                    IsSuccess = true,
                    Purchase = new GooglePurchaseTemplate { SKU = ProductId("CoinsPack" + (i + 1) + "Id") }
                });
                coins += packs[i];
                // The balance grows by each pack in turn: 150, then 500, then 1000.
                Assert.Equal(coins, Data.Coins);
            }
            // Consuming coin packs also sets NoAdsBought.
            Assert.True(Data.NoAdsBought);
        }

        [Theory]
        [InlineData(-100, 0, SwipeDirection.Left)]
        [InlineData(0, 100, SwipeDirection.Up)]
        [InlineData(100, 143, SwipeDirection.Right)] // 55 degrees, turned back by 15
        [InlineData(100, -84, SwipeDirection.Down)] // -40 degrees, turned back by 15
        [InlineData(20, 0, null)] // shorter than a tenth of a quarter screen
        public void SwipesGiveTheirDirection(float dx, float dy, SwipeDirection? expected)
        {
            List<SwipeDirection> swipes = new List<SwipeDirection>();
            // The listener records each direction the gesture controller reports.
            Find<GesturesController>().SwipeListener += swipes.Add;

            UnityEngine.Input.Swipe(dx, dy);
            // Three frames give the controller time to handle the synthesized swipe.
            Host.Frames(3);

            // A null case expects no swipe at all.
            Assert.Equal(expected.HasValue ? new[] { expected.Value } : new SwipeDirection[0], swipes);
        }

        [Fact]
        public void ArrowKeysGiveTheirDirection()
        {
            List<SwipeDirection> swipes = new List<SwipeDirection>();
            Find<GesturesController>().SwipeListener += swipes.Add;
            foreach (KeyCode key in new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow })
            {
                // Each key release gives one direction, one frame apart, in the order pressed.
                UnityEngine.Input.ReleaseKey(key);
                Host.Frames(1);
            }
            Assert.Equal(new[] { SwipeDirection.Left, SwipeDirection.Right, SwipeDirection.Up, SwipeDirection.Down }, swipes);
        }

        [Theory]
        [InlineData("English", 1, true, "TUTORIAL 2")]
        [InlineData("French", 2, false, "NIVEAU 1")]
        [InlineData("Russian", 7, true, "УРОВЕНЬ 6")]
        public void LevelTitlesSkipTheTutorials(string language, int level, bool unlocked, string title)
        {
            string before = I2.Loc.LocalizationManager.CurrentLanguage;
            // The language is global, so it is restored in finally even if the assertion fails.
            I2.Loc.LocalizationManager.CurrentLanguage = language;
            try
            {
                // Id 2 is titled 1 and id 7 is titled 6, so numbering skips the tutorial levels;
                // id 1 is titled as a tutorial.
                Assert.Equal(title, LevelText.GetById(level, unlocked));
            }
            finally
            {
                I2.Loc.LocalizationManager.CurrentLanguage = before;
            }
        }

        [Fact]
        public void TvOsKeepsUserDataInMemoryWhileAndroidWritesPreferences()
        {
            GeneralController general = Find<GeneralController>();
            TvOsUserDataController tv = new TvOsUserDataController(general);
            tv.NoAdsBought = true;
            tv.IsRatePopupShown = true;
            tv.AddCoins(50);
            // The TvOS controller holds its own copy: 100 + 50 = 150 while Data stays at 100 and
            // its flags stay false.
            Assert.Equal(150, tv.Coins);
            Assert.True(tv.NoAdsBought);
            Assert.Equal(100, Data.Coins);
            Assert.False(Data.NoAdsBought);
            Assert.False(Data.IsRatePopupShown);

            AndroidUserDataController android = new AndroidUserDataController(general);
            android.NoAdsBought = true;
            android.AddCoins(70);
            // The Android controller writes preferences, so a fresh start reads 100 + 70 = 170 and
            // the flag.
            Install(); // a new start on the same data
            Assert.Equal(170, Data.Coins);
            Assert.True(Data.NoAdsBought);
            // A new TvOS controller starts again from 100, keeping nothing written to memory
            // before.
            Assert.Equal(100, new TvOsUserDataController(Find<GeneralController>()).Coins);
        }
    }
}
