/*
 * Checks menu navigation, the level list, the Free Flight lock and options that persist, through a
 * Session and the screen text it returns. In that text a line such as "--- MainMenu ---" heads the
 * current menu, a name in brackets is a button that responds, a name in parentheses is one that
 * doesn't, and a name in angle brackets with a sprite name is an image. PlayerPrefs are written
 * before a click or a Restart to set up what the menus then show.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MenusMoveForwardBackAndEscapeReturnsToTheMainMenu()
        {
            var s = Session.Start();
            Assert.StartsWith("--- MainMenu ---", s.Player.Screen());
            Assert.StartsWith("--- OptionsMenu ---", s.Do("click Options"));
            Assert.StartsWith("--- MainMenu ---", s.Do("click Back"));

            string info = s.Do("click DeviceInfo");
            Assert.StartsWith("--- DeviceInfoMenu ---", info);
            // Each value follows a [FFFFFF] colour tag and must match what the runtime and
            // SystemInfo report.
            Assert.Contains("OS: [FFFFFF]" + RuntimeInformation.OSDescription, info);
            Assert.Contains("Processor Count: [FFFFFF]" + Environment.ProcessorCount, info);
            Assert.Contains("Processor Type: [FFFFFF]" + SystemInfo.processorType, info);
            Assert.Contains("System Memory: [FFFFFF]" + SystemInfo.systemMemorySize, info);

            // The 0.5 s wait lets the menu transition finish.
            Assert.StartsWith("--- MainMenu ---", s.Do("key Escape", "wait 0.5"));
        }

        [Fact]
        public void PlayOpensRoute0OnAFirstRunThenTheLevelListWithStarsAndLocks()
        {
            var s = Session.Start();
            string briefing = s.Do("click Play");
            Assert.StartsWith("--- RouteBriefingMenu ---", briefing);
            Assert.Contains("RouteInfo: Flight school", briefing);
            // On a first run Play goes straight to the route 0 briefing and creates Route0 with
            // zero stars.
            Assert.Equal(0, PlayerPrefs.GetInt("Route0", -1));

            PlayerPrefs.SetInt("Route1", 2);
            string levels = s.Do("click Back", "click Play", "wait 0.1");
            Assert.StartsWith("--- LevelSelectMenu ---", levels);
            // Level1 shows an empty star because Route0 was saved with zero stars by the first
            // Play.
            Assert.Contains("[Level1]\n  Number: 1\n  <Star1 starEmpty>", levels);
            Assert.Contains("[Level2]\n  Number: 2\n  <Star1 star>\n  <Star2 star>\n  <Star3 starEmpty>", levels);
            // Level3 is locked because no Route2 key exists.
            Assert.Contains("(Level3)\n  <Lock lock>", levels);
            Assert.Contains("Title: Route 3", levels);

            string scrolled = s.Do("click Down");
            Assert.Contains("Title: Route 5", scrolled);
            Assert.DoesNotContain("Title: Flight School", scrolled);

            // Up scrolls back first, then Level2 opens route 2's briefing.
            Assert.Contains("RouteInfo: Route 2: take off, fly through 2 checkpoints", s.Do("click Up", "click Level2"));
        }

        [Fact]
        public void LevelListScrollsNoFurtherThanItsEnds()
        {
            var s = Session.Start();
            // The first Play opens the briefing and creates Route0, so the second Play shows the
            // list; Up at the top changes nothing.
            s.Do("click Play", "click Back", "click Play", "wait 0.1", "click Up");
            Assert.Contains("Number: 1\n", s.Player.Screen());
            for (int i = 0; i < 25; i++) s.Do("click Down");
            string bottom = s.Player.Screen();
            // After 25 Down clicks the list still ends with Route 18 and Route 21 in view and
            // Route 17 out, so scrolling stops at the bottom.
            Assert.Contains("Title: Route 18", bottom);
            Assert.Contains("Title: Route 21", bottom);
            Assert.DoesNotContain("Title: Route 17", bottom);
        }

        [Fact]
        public void FreeFlightIsDisabledUntilRoute20HasAKey()
        {
            var s = Session.Start();
            Assert.Contains("(FreeFlight) Free Flight", s.Player.Screen());
            // Run returns the reply to a single command, and a disabled button replies that it
            // does not respond.
            Assert.Equal("FreeFlight does not respond.", s.Player.Run("click FreeFlight"));
            Assert.StartsWith("--- MainMenu ---", s.Do("wait 0.1"));

            PlayerPrefs.SetInt("Route20", 0);
            // The key takes effect only after a Restart, which then shows the button in brackets.
            Assert.Contains("[FreeFlight] Free Flight", s.Restart().Player.Screen());
        }

        [Fact]
        public void OptionsApplyAndComeBackAfterARestart()
        {
            var s = Session.Start();
            Renderer terrain = s.Scene.Terrain.GetComponent<Renderer>();
            // A first run takes the desktop defaults.
            Assert.Equal(-1, Application.targetFrameRate);
            Assert.Equal(LightShadows.Hard, s.Scene.MainLight.shadows);
            Assert.Equal("Terrain_4_Bump", terrain.sharedMaterial.name);
            Assert.Equal(0.5f, AudioListener.volume);

            s.Do("click Options", "slide SoundVolume 0.2", "check FrameRateLimit on", "check Shadows off",
                "check TerrainBumpmap off", "slide TerrainQuality 0.5");
            Assert.Equal(0.2f, AudioListener.volume);
            // FrameRateLimit on caps the frame rate at 40, and turning the terrain bump map off
            // swaps in the diffuse material.
            Assert.Equal(40, Application.targetFrameRate);
            Assert.Equal(LightShadows.None, s.Scene.MainLight.shadows);
            Assert.Equal("Terrain_2_Diffuse", terrain.sharedMaterial.name);

            AudioListener.volume = 1f;
            // The globals are reset before the restart, so the later checks prove that the saved
            // options were applied again.
            Application.targetFrameRate = -1;
            var again = s.Restart();
            string options = again.Do("click Options");
            // The slider value is shown with two decimals.
            Assert.Contains("SoundVolume = 0.20", options);
            Assert.Contains("[x] FrameRateLimit", options);
            Assert.Contains("[ ] Shadows", options);
            Assert.Equal(0.2f, AudioListener.volume);
            Assert.Equal(40, Application.targetFrameRate);
            Assert.Equal(LightShadows.None, again.Scene.MainLight.shadows);
            Assert.Equal("Terrain_2_Diffuse", again.Scene.Terrain.GetComponent<Renderer>().sharedMaterial.name);
        }
    }
}
