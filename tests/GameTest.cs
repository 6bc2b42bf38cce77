using System;
using System.IO;
using Assets._Scripts.Data;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Boots the game as the example does (its scene builders on the engine stand-in's host loop), in a data
    /// folder of its own, and drives it as a player would. A test fails too when a script threw.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly StringWriter Output = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
            Console.SetOut(Output);
            Install();
        }

        /// <summary>Starts the game on this data folder, through the trailer to the intro.</summary>
        protected void Install()
        {
            Host.Reset();
            GameScenes.Boot();
            Wait(4);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Assert.Empty(Host.Errors);
        }

        protected static UserData Data
        {
            get { return Object.FindObjectOfType<UserData>(); }
        }

        protected static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        protected static void Wait(float seconds)
        {
            Host.Wait(seconds);
        }

        protected static void Tap(string button)
        {
            Commands.Tap(button);
        }

        protected static bool Shows(string name)
        {
            return GameObject.Find(name) != null;
        }

        /// <summary>Unlocks the first pack's levels up to this one, as passing them would.</summary>
        protected static void Unlock(int level)
        {
            for (int l = 0; l <= level; l++)
            {
                Data.SetLevelUnlocked(l);
            }
            Find<Assets._Scripts.IntroController>().UserDataUpdatedListener();
        }

        /// <summary>From the intro: picks the level, waits for it to load and starts the run.</summary>
        protected static void StartLevel(int level)
        {
            Unlock(level);
            Tap("Level" + level);
            Wait(3);
            Tap("Right");
        }

        /// <summary>Jumps over the hedgehog, then runs to the exit: the win popup is up.</summary>
        protected static void WinLevel(int level)
        {
            StartLevel(level);
            Wait(1.1f);
            Tap("Left");
            Wait(6);
        }

        /// <summary>Runs into the hedgehog and waits for the fail animation: a popup is up.</summary>
        protected static void LoseLevel(int level)
        {
            StartLevel(level);
            Wait(4);
        }

        /// <summary>The revive popup's close button shows once half its time is up.</summary>
        protected static void CloseRevive()
        {
            Wait(2.5f);
            Tap("ButtonClose");
            Wait(0.5f);
        }

        protected static float LevelX
        {
            get { return GameObject.FindWithTag("Level").transform.position.x; }
        }

        /// <summary>A store product id, as the game's Android purchase class names it.</summary>
        protected static string ProductId(string constant)
        {
            return (string)typeof(Assets._Scripts.Store.AndroidInAppPurchase)
                .GetField(constant, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        }

        protected static Vector3 ActorPosition(int actor)
        {
            return GameObject.FindWithTag("Actor" + actor).transform.localPosition;
        }
    }
}
