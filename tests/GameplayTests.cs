/*
 * Plays levels end to end through the GameTest helpers: each test taps named buttons, waits game
 * seconds on the host loop, then asserts on objects found by name, actor positions, the level's x
 * position and the saved counters. xUnit builds a new instance for each test, so each one starts
 * at the intro on a fresh data folder. Waits such as 1.1 s before the jump and 3 s for a level to
 * load are tuned to the level layout and animation lengths, so changing those means retuning them.
 */
using Assets._Scripts;
using Assets._Scripts.Popup;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GameplayTests : GameTest
    {
        /// <summary>
        /// Install in the constructor already booted and waited 4 s; the trailer stub ends after 10
        /// frames, so its end line is captured and the intro shows the starting 100 coins.
        /// </summary>
        [Fact]
        public void StartsThroughTheTrailerToTheIntro()
        {
            Assert.Equal("IntroScene", Host.ActiveScene);
            Assert.Contains("[MediaPlayerCtrl] video ended", Output.ToString());
            Assert.Equal("100", GameObject.Find("CoinsText").GetComponent<Text>().text);
        }

        [Fact]
        public void ASecondPackOpensOnceTheFirstReachesItsThirdLevel()
        {
            Tap("Pack1");
            // A Unity Object converts to false when it is null, so this asserts that the locked
            // pack shows no items.
            Assert.False(GameObject.Find("Pack1Item"));
            Unlock(2);
            Tap("Pack1");
            Assert.True(Shows("Pack1Item"));
            Assert.False(Shows("Pack0Item"));
            // In the pack now shown, Level0 means pack 1's first level, so Pack1Level0 loads and
            // pack 1 becomes the last played.
            Tap("Level0");
            Wait(3);
            Assert.True(Host.IsSceneLoaded("Pack1Level0"));
            Assert.Equal(1, Data.LastPlayedPackId);
        }

        [Fact]
        public void ThePackShownAgainIsThePackPlayed()
        {
            Unlock(2);
            Tap("Pack1");
            Tap("Pack0");
            Tap("Play");
            // Switching to pack 1 and back before Play: Play then reports level 2, the highest
            // unlocked, and its button loads pack 0's level.
            Assert.Contains("Last unlocked level: 2", Output.ToString());
            Tap("Level2");
            Wait(3);
            Assert.True(Host.IsSceneLoaded("Pack0Level2"));
        }

        [Fact]
        public void ActorsJumpAndLandAndSwitchPlacesEvenInTheAir()
        {
            // Trace: jump at 1.1 s, actor 1 rises above -1 within 0.3 s, a switch in the air swaps
            // the actors to x 0.6 and -0.6, and 0.6 s later actor 1 is back at y -3. The last
            // argument of each Equal is the number of decimals compared.
            StartLevel(2);
            Wait(1.1f);
            Tap("Left");
            Wait(0.3f);
            Assert.True(ActorPosition(1).y > -1);
            Tap("Right");
            Wait(0.3f);
            Assert.Equal(0.6f, ActorPosition(1).x, 3);
            Assert.Equal(-0.6f, ActorPosition(2).x, 3);
            Wait(0.6f);
            Assert.Equal(-3, ActorPosition(1).y, 3);
            Wait(5);
            Assert.True(Shows("PopupLevelComplete(Clone)"));
            // The one switch counts both as a switch and as a switch in the air.
            Assert.Equal(1, Data.GetUserData().JumpCount);
            Assert.Equal(1, Data.GetUserData().SwitchCount);
            Assert.Equal(1, Data.GetUserData().SwitchCountInTheAir);
        }

        [Fact]
        public void ASwitcherTurnsTheActorsIntoJugglers()
        {
            StartLevel(2);
            Wait(1.1f);
            Tap("Left");
            // DefaultState is there just after the jump; 2 s later it has given way to
            // JugglerState.
            Assert.True(Shows("DefaultState"));
            Wait(2);
            Assert.False(Shows("DefaultState"));
            Assert.True(Shows("JugglerState"));
        }

        [Fact]
        public void WinningALevelGoesOnToTheNext()
        {
            WinLevel(2);
            Assert.True(Shows("PopupLevelComplete(Clone)"));
            Assert.True(Data.IsLevelPassed(2));
            Assert.True(Data.IsLevelUnlocked(3));
            // Coins go from the starting 100 to 150, a 50-coin reward for this win.
            Assert.Equal(150, Data.Coins);
            // Expected alpha 226/255, about 0.886, compared to three decimals.
            Assert.Equal(226 / 255f, Find<PopupLevelCompleteController>().transform.Find("loaderImage").GetComponent<Image>().color.a, 3);
            Tap("NextLevelButton");
            Wait(4);
            Assert.True(Host.IsSceneLoaded("Pack0Level3"));
        }

        [Fact]
        public void ARestartFromThePauseAtTheLevelEndLetsTheActorsJumpAgain()
        {
            StartLevel(2);
            Wait(1.1f);
            Tap("Left");
            // After 4 s the run is near the exit; the 2.5 s wait covers the reload after
            // restarting, and the second jump must lift actor 1 as the first did.
            Wait(4);
            Tap("Pause");
            Wait(0.5f);
            Tap("ButtonRestart");
            Wait(2.5f);
            Tap("Right");
            Wait(1.1f);
            Tap("Left");
            Wait(0.3f);
            Assert.True(ActorPosition(1).y > -1);
        }

        [Fact]
        public void TheTutorialsStopTheRunUntilTheirButtonIsPressed()
        {
            // No Unlock call is needed: level 0 opens from a fresh install.
            Tap("Level0");
            Wait(3);
            Assert.True(Shows("PopupTutorial0(Clone)"));
            Tap("CloseButton");
            Wait(3);
            Assert.True(Shows("TutorialSwitchScreen(Clone)"));
            float stoppedAt = LevelX;
            Tap("Left");
            Wait(1);
            // While the switch tutorial screen shows, Left leaves the level where it stopped; only
            // Right, the button it asks for, lets the run go on.
            Assert.Equal(stoppedAt, LevelX);
            Tap("Right");
            Wait(2.5f);
            Assert.Equal(0.6f, ActorPosition(1).x, 3);
            Assert.True(Shows("PopupTutorialEnd(Clone)"));
            Tap("CloseButton");
            Wait(3);
            Tap("NextLevelButton");
            Wait(4);
            Tap("CloseButton");
            Wait(2);
            // NextLevelButton leads to the jump tutorial, where Left counts as the level's one
            // jump.
            Assert.True(Shows("TutorialJumpScreen(Clone)"));
            Tap("Left");
            Wait(3);
            Assert.True(Shows("PopupTutorialEnd(Clone)"));
            Assert.Equal(1, Find<PlayerController>().JumpCount);
        }

        [Fact]
        public void PauseStopsTheRunUntilResumedAndQuitGoesToTheIntro()
        {
            StartLevel(2);
            Wait(0.3f);
            Tap("Pause");
            Wait(0.5f);
            float pausedAt = LevelX;
            Wait(1);
            Assert.Equal(pausedAt, LevelX);
            Tap("ButtonResume");
            Wait(0.3f);
            // The level moves left while running, so a smaller x shows the run resumed.
            Assert.True(LevelX < pausedAt);
            Tap("Pause");
            Wait(0.5f);
            Tap("ButtonQuit");
            Wait(3);
            Assert.Equal("IntroScene", Host.ActiveScene);
            // Quitting from the pause menu is counted as one death.
            Assert.Equal(1, Data.DieCount);
        }

        [Fact]
        public void WinningTheLastLevelOfTheLastPackThanksThePlayer()
        {
            Unlock(2);
            Tap("Pack1");
            // WinLevel's Unlock(3) marks first-pack levels, but its Level3 tap hits the pack on
            // show, so this wins the last level of pack 1.
            WinLevel(3);
            Assert.True(Shows("PopupRate(Clone)"));
            Tap("ButtonLater");
            Wait(1);
            Tap("CloseButton");
            Wait(2);
            Assert.Equal("ThankYouScene", Host.ActiveScene);
            Tap("Map");
            Wait(2);
            Assert.Equal("IntroScene", Host.ActiveScene);
        }
    }
}
