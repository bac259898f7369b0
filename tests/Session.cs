using System;
using System.IO;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

// The engine's scene is one global state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A run of the example: its scene, its player and its own PlayerPrefs file.</summary>
    public sealed class Session
    {
        public readonly Scene Scene;
        public readonly Player Player;
        public readonly string Prefs;

        Session(string prefs, bool touch, bool online)
        {
            Prefs = prefs;
            Engine.Reset();
            Engine.PlayerPrefsPath = prefs;
            Engine.InternetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            // A new run of the game: its statics start afresh.
            Tutorial.LevelNumber = 0;
            typeof(MoreGamersListener).GetField("instanceCreated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Scene = Scene.Build(touch);
            Player = new Player(Scene);
            Engine.Frame();
        }

        /// <summary>A first run, with no saved progress; online: the network is reachable.</summary>
        public static Session Start(bool touch = false, bool online = false)
        {
            return new Session(Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt"), touch, online);
        }

        /// <summary>The game started again over the same PlayerPrefs.</summary>
        public Session Restart() { return new Session(Prefs, false, false); }

        /// <summary>Runs typed commands, one a line, and returns the screen after the last.</summary>
        public string Do(params string[] commands)
        {
            foreach (string c in commands)
                Assert.Equal("", Player.Run(c));
            return Player.Screen();
        }

        public AircraftController Aircraft { get { return UnityEngine.Object.FindObjectOfType<AircraftController>(); } }

        /// <summary>Play, Start, the interstitial's countdown and Close: the route's flight begins.</summary>
        public string StartFlight(string levelButton = null)
        {
            if (levelButton != null) Do("click " + levelButton);
            else Do("click Play");
            return Do("click Start", "wait 6.1", "click Close", "wait 1");
        }

        /// <summary>Take-off from runway A: full throttle, a short pull, the gear raised.</summary>
        public string TakeOff()
        {
            return Do("axis Throttle 1", "wait 22", "axis Pitch -0.3", "wait 1", "axis Pitch 0", "wait 2",
                "axis Gear 1", "wait 0.1", "axis Gear 0");
        }
    }
}
