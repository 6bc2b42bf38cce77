#if UNITY_IOS
using System.Collections.Generic;
using System.IO;
using Assets._Scripts.Pack;
using Assets._Scripts.GameServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The iOS build's own parts (run with -p:UnityPlatform=UNITY_IOS): Game Center, StoreKit, iCloud.</summary>
    public class IosTests : GameTest
    {
        [Fact]
        public void AWinGoesToGameCenterAndANewInstallGetsItBackFromICloud()
        {
            WinLevel(2);
            string output = Output.ToString();
            Assert.Contains("[GameCenter] achievement " + new AchievementsId().CompleteLevel1 + " 100%", output);
            Assert.Contains("[GameCenter] report score 0.01 to " + new LeaderboardId().CompleteLevel1, output);
            Assert.DoesNotContain("_ID_", output);
            File.Delete(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"));
            Install();
            Assert.True(Data.IsLevelPassed(2));
            Assert.True(GameObject.Find("Level3").GetComponent<Button>().interactable);

            // Each change another device makes to the store in this run is merged.
            PackProgression other = new PackProgression(0, 4, 3);
            iCloudManager.OnStoreDidChangeExternally(new List<iCloudData> { new iCloudData { stringValue = RulesTests.SavedGame(other) } });
            other.LevelProgressionList[1].DieCount = 9;
            iCloudManager.OnStoreDidChangeExternally(new List<iCloudData> { new iCloudData { stringValue = RulesTests.SavedGame(other) } });
            Assert.Equal(9, Data.GetLevelDieCount(1));
        }

        [Fact]
        public void PurchasesGoThroughStoreKitAndComeBackFailed()
        {
            Unlock(1);
            Tap("RemoveAds");
            Tap("Level2");
            Wait(0.5f);
            Tap("Level2");
            string output = Output.ToString();
            Assert.Equal(2, output.Split("[StoreKit] buy ").Length - 1);
            Assert.Equal(2, output.Split(": failed").Length - 1);
            Assert.DoesNotContain("[AndroidBilling]", output);
            Assert.False(Data.NoAdsBought);
            Assert.False(Data.IsLevelUnlocked(2));
        }
    }
}
#endif
