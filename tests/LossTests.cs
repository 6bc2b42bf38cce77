/*
 * Drives level 2 to a loss through the shared GameTest helpers and checks what follows: the revive
 * popup with its free, coin and video options, the fail popup and its restart, the cross-promotion
 * and hedgehog tutorial popups, and when an interstitial appears. Each test sets saved flags on
 * Data before losing, taps buttons by object name, then waits game time so popups can open and the
 * level can scroll. Results are read from the scene, from Data counters and from log lines
 * gathered in Output.
 */
using System;
using System.Linq;
using Assets._Scripts;
using Assets._Scripts.Level;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LossTests : GameTest
    {
        [Fact]
        public void TheFirstLossOffersAFreeReviveThatRunsOnBlinking()
        {
            // Nothing has set IsFreeReviveShown, so this first revive is the free one and the coin
            // button stays hidden.
            LoseLevel(2);
            Assert.True(Shows("PopupRevive(Clone)"));
            Assert.False(Shows("ButtonCoins"));
            Tap("ButtonFreeRevive");
            Wait(0.5f);
            Assert.False(Shows("PopupRevive(Clone)"));
            Assert.True(Data.IsFreeReviveShown);
            // LevelX falls as the level scrolls left, so a drop of over 10 units in three seconds
            // shows the run has resumed.
            float x = LevelX;
            Wait(3);
            Assert.True(LevelX < x - 10);
            Assert.True(Shows("Actor1"));
        }

        [Fact]
        public void AReviveForCoinsCostsTwentyFive()
        {
            // With the free revive used up, the popup offers the coin button instead.
            Data.IsFreeReviveShown = true;
            LoseLevel(2);
            Tap("ButtonCoins");
            Wait(0.5f);
            // The balance starts at 100, so 100 - 25 leaves 75.
            Assert.Equal(75, Data.Coins);
            Assert.False(Shows("PopupRevive(Clone)"));
        }

        [Fact]
        public void WithoutCoinsTheReviveOffersThePurchasePopup()
        {
            Data.IsFreeReviveShown = true;
            // After this the balance can't cover the revive, so the coin button opens the purchase
            // popup.
            Data.DenudeCoins(90);
            LoseLevel(2);
            Tap("ButtonCoins");
            Wait(0.5f);
            Assert.True(Shows("PopupPurchaseCoins(Clone)"));
            Tap("ButtonClose");
            Wait(0.5f);
            // Closing the purchase popup returns to the revive popup, which was never dismissed.
            Assert.True(Shows("PopupRevive(Clone)"));
        }

        [Fact]
        public void AWatchedVideoRevives()
        {
            Data.IsFreeReviveShown = true;
            LoseLevel(2);
            Tap("ButtonWatchVideo");
            Wait(0.5f);
            // The rewarded video is detected only through its log line.
            Assert.Contains("[Heyzap] show rewarded video", Output.ToString());
            Assert.False(Shows("PopupRevive(Clone)"));
            float x = LevelX;
            Wait(1);
            Assert.True(LevelX < x);
        }

        [Fact]
        public void ClosingTheReviveShowsTheFailPopupWhoseRestartRunsTheLevelAgain()
        {
            Data.IsFreeReviveShown = true;
            LoseLevel(2);
            CloseRevive();
            Assert.True(Shows("PopupLevelFail(Clone)"));
            Assert.StartsWith("passedDistance : ", GameObject.Find("passedDistance").GetComponent<Text>().text);
            Assert.Equal(1, Data.GetLevelDieCount(2));
            Assert.Equal(Vector3.zero, GameObject.FindWithTag("Actor1").transform.Find("DissolveParticle").localPosition);
            // Sets the private start offset through reflection so the restart can be checked
            // against a level that doesn't begin at 0.
            typeof(LevelProperties).GetField("_startPosition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(Find<LevelProperties>(), 2); // a level that starts 2 units in
            Tap("RestartButton");
            Wait(2.5f);
            // A start offset of 2 places the level at -2 after the restart.
            Assert.Equal(-2, LevelX);
            Assert.Equal(-0.6f, Find<PlayerController>().transform.Find("Actor1").localPosition.x, 3);
            Tap("Right");
            Wait(0.5f);
            Assert.True(LevelX < 0);
            // The first run and the restart make two attempts on level 2.
            Assert.Equal(2, Data.GetLevelAttemptCount(2));
        }

        [Fact]
        public void AJumpIntoTheFireAfterTheJugglersPassBurnsWithItsOwnSound()
        {
            StartLevel(2);
            Wait(1.1f);
            // Left at 1.1 s and again at 4.0 s times the second jump to land in the fire.
            Tap("Left");
            Wait(2.9f);
            Tap("Left");
            Wait(1);
            string output = Output.ToString();
            Assert.Contains("[Audio] play firePassSound in", output);
            // Both log forms must appear: one followed by " in" and one ending its line.
            Assert.Contains("[Audio] play firePassSound" + Environment.NewLine, output);
            Assert.Contains("[Particles] play playerObstacle", output);
        }

        [Fact]
        public void TheTwentiethDeathPromotesTheOtherGame()
        {
            Data.IsFreeReviveShown = true;
            // Twenty deaths reach the cross-promotion threshold tested in RulesTests.
            for (int i = 0; i < 20; i++)
            {
                Data.IncrementLevelDieCount();
            }
            LoseLevel(2);
            CloseRevive();
            Assert.True(Shows("PopupCrossPromo(Clone)"));
            Tap("ButtonClose");
            Wait(0.5f);
            Assert.True(Shows("PopupLevelFail(Clone)"));
        }

        [Fact]
        public void TheBackActorHittingAHedgehogTeachesTheJump()
        {
            StartLevel(2);
            Tap("Right");
            Wait(4);
            Assert.True(Shows("PopupTutorialHedgehogJump(Clone)"));
            Tap("ButtonOk");
            Wait(0.5f);
            Assert.True(Shows("PopupLevelFail(Clone)"));
            Assert.Equal(1, Data.PopupTutorialHedgehogShownCount);
        }

        [Fact]
        public void EveryThirdFailShowsAnInterstitial()
        {
            Data.IsFreeReviveShown = true;
            // Output keeps growing through the loop, so the interstitial line must stay absent for
            // losses 1 and 2 and appear on loss 3.
            for (int loss = 1; loss <= 3; loss++)
            {
                if (loss == 1)
                {
                    LoseLevel(2);
                }
                else
                {
                    // Later losses restart and run right for four seconds until the actor dies,
                    // which brings back the revive popup.
                    Tap("RestartButton");
                    Wait(2.5f);
                    Tap("Right");
                    Wait(4);
                }
                CloseRevive();
                Assert.Equal(loss == 3, Output.ToString().Contains("[Heyzap] show interstitial"));
            }
        }
    }
}
