using System;
using System.IO;
using Assets._Scripts;
using Assets._Scripts.Pack;
using Assets._Scripts.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class IntroTests : GameTest
    {
        /// <summary>
        /// Throws NullReferenceException when no active object has that name, so a missing label
        /// fails the test.
        /// </summary>
        private static string TextOf(string name)
        {
            return GameObject.Find(name).GetComponent<Text>().text;
        }

        private static void Press(string button)
        {
            // One frame after the press lets scripts that read input in Update act on it before
            // the next assertion.
            UnityEngine.Input.PressButton(button);
            Host.Frames(1);
        }

        [Fact]
        public void SettingsSwitchMusicAndSound()
        {
            AudioSource music = GameObject.Find("backgroundIntroMusic").GetComponent<AudioSource>();
            Tap("Settings");
            Wait(0.5f);
            // Music is switched off and on again to check that the background music both stops and
            // restarts; sound is left off.
            Tap("ButtonMusic");
            Assert.False(Data.IsMusicOn);
            Assert.False(music.isPlaying);
            Tap("ButtonMusic");
            Assert.True(music.isPlaying);
            Tap("ButtonSound");
            Assert.False(Data.IsSoundOn);
            Tap("ButtonClose");
            // 0.5 s covers the popup's close before checking that it is gone.
            Wait(0.5f);
            Assert.False(Shows("PopupSettings(Clone)"));
        }

        [Fact]
        public void CoinPacksAreOfferedButUnpaidBillingAddsNothing()
        {
            Tap("Coins");
            Wait(0.5f);
            Assert.True(Shows("PopupPurchaseCoins(Clone)"));
            Tap("ButtonCoinsPack1");
            Tap("ButtonCoinsPack2");
            Tap("ButtonCoinsPack3");
            // The product id is read by reflection from the game's Android purchase class, so this
            // line follows any change of the id.
            Assert.Contains("[AndroidBilling] purchase " + ProductId("CoinsPack3Id") + ": failed", Output.ToString());
            Assert.Equal(100, Data.Coins);
        }

        [Fact]
        public void UnpaidPurchasesLeaveFlagsAndLevelsAsTheyWere()
        {
            Unlock(1);
            Tap("RemoveAds");
            // The premium purchase is called on the controller directly, not through a button.
            Find<Assets._Scripts.Store.InAppPurchaseController>().PurchasePremiumVersionProduct();
            // Level 2 stays locked after Unlock(1); the two taps 0.5 s apart are expected to lead
            // to a failed unlock-key purchase.
            Tap("Level2");
            Wait(0.5f);
            Tap("Level2");
            Assert.Contains(ProductId("UnlockLevelKeyId") + ": failed", Output.ToString());
            Assert.False(Data.NoAdsBought);
            Assert.False(Data.IsPremiumVersion);
            Assert.False(Data.IsLevelUnlocked(2));
        }

        [Fact]
        public void RatingAndTheOtherGameOpenTheStore()
        {
            Tap("Rate");
            Tap("CrossPromo");
            Wait(0.5f);
            // Play in the cross-promotion popup sets its shown flag and logs the ingame_crosspromo
            // tag.
            Tap("ButtonPlay");
            Wait(0.5f);
            Assert.True(Data.IsRoofbotCrossPromoPopupShown);
            Assert.Contains("ingame_crosspromo", Output.ToString());
            Unlock(3);
            WinLevel(3);
            // Winning level 3 brings up the rate popup; ButtonSure sets its flag and leaves the
            // level-complete popup underneath.
            Tap("ButtonSure");
            Wait(0.5f);
            Assert.True(Data.IsRatePopupShown);
            Assert.True(Shows("PopupLevelComplete(Clone)"));
        }

        [Fact]
        public void TheMainScreenScrollsToTheLevelsAndBackGoesBackThenQuits()
        {
            Unlock(3);
            Tap("Play");
            Wait(0.5f);
            ScrollSnapRect pack = GameObject.Find("Pack0Item").GetComponent<ScrollSnapRect>();
            // With level 3 the last unlocked, Play opens pack 0 on page 2 with Level3 selected.
            Assert.Equal(2, pack.GetCurrentPage());
            Assert.Equal(-3840, GameObject.Find("Content").transform.localPosition.x, 1);
            Assert.Equal("Level3", EventSystem.current.currentSelectedGameObject.name);
            // The first Back only pages back to 0; a second Back on page 0 asks the host to quit.
            Press("Back");
            Assert.Equal(0, pack.GetCurrentPage());
            Assert.False(Host.QuitRequested);
            Press("Back");
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void TheRemoteClickPlaysTheHighlightedLevel()
        {
            // The select command highlights Level0 and the Click input plays whatever is
            // highlighted.
            Example.Commands.Run("select Level0");
            Press("Click");
            Wait(3);
            Assert.True(Host.IsSceneLoaded("Pack0Level0"));
        }

        [Fact]
        public void DeletingDataLocksTheLevelsAgain()
        {
            // Levels and the 50 extra coins are set up so that the reset has something to undo;
            // the locked Level1 button shows the intro refreshed.
            Unlock(3);
            Data.AddCoins(50);
            Tap("DeleteData");
            Wait(1);
            Assert.False(Data.IsLevelUnlocked(1));
            Assert.Equal(100, Data.Coins);
            Assert.False(GameObject.Find("Level1").GetComponent<Button>().interactable);
        }

        [Fact]
        public void TestersCycleThePopupsAndTheLanguages()
        {
            // Each TestPopups tap brings the next test popup: cross-promotion first, then revive
            // in its place.
            Tap("TestPopups");
            Wait(0.5f);
            Assert.True(Shows("PopupCrossPromo(Clone)"));
            Tap("TestPopups");
            Wait(0.5f);
            Assert.False(Shows("PopupCrossPromo(Clone)"));
            Assert.True(Shows("PopupRevive(Clone)"));
            // One Language tap switches to French and retranslates level 0's label.
            Tap("Language");
            Assert.Equal("French", TextOf("LanguageText"));
            Assert.Equal("TUTORIEL 1", GameObject.Find("Level0").transform.Find("label").GetComponent<Text>().text);
        }

        [Fact]
        public void ResultsAreSharedAndTheLeaderboardShown()
        {
            Tap("Leaderboard");
            Data.IsFreeReviveShown = true;
            LoseLevel(2);
            CloseRevive();
            Tap("ShareButton");
            Tap("GameCenterButton");
            string output = Output.ToString();
            // Level 2 appears as LEVEL 1 in the escaped tweet text, as it does in the score test
            // below.
            Assert.Contains("open URL https://twitter.com/intent/tweet?text=LEVEL%201%3A%20", output);
            Assert.Contains(Uri.EscapeDataString(IntroController.GameLink), output);
            // Split gives one piece more than there are matches: one from the intro's Leaderboard
            // tap, one from the fail popup's GameCenterButton.
            Assert.Equal(2, output.Split("[UM] show leaderboards UI").Length - 1);
        }

        [Fact]
        public void ProgressAndScoresGoToGooglePlayAndASecondInstallGetsTheProgress()
        {
            WinLevel(2);
            string output = Output.ToString();
            // Winning level 2 submits score 1 to the first level's leaderboard.
            Assert.Contains("[GooglePlay] submit score 1 to LEADERBOARD_ID_LEVEL1", output);
            Assert.Contains("[GooglePlay] save snapshot", output);
            // The local prefs file is deleted before reinstalling, so the passed level and the
            // open Level3 button must come back from the saved snapshot.
            File.Delete(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"));
            Install();
            Assert.True(Data.IsLevelPassed(2));
            Assert.True(GameObject.Find("Level3").GetComponent<Button>().interactable);
        }
    }
}
