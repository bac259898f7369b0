/*
 * Drives flights through a Session and asserts on the text that each batch of commands returns,
 * and on values read directly from the aircraft, the scene and PlayerPrefs. Most tests call
 * Session.Start, then StartFlight and often TakeOff, before they issue axis, wait, click and touch
 * commands. Several tests place the aircraft by writing its transform and rigidbody directly, then
 * wait so the game reacts on its next updates. As these tests read them, a negative Pitch axis
 * climbs and a positive one dives. The PlayerPrefs key RouteN holds the stars of the level
 * numbered N+1, and a missing key means that route is still locked.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FlightTests
    {
        static bool Alarm(AircraftController aircraft)
        {
            // The clip null check skips sources that have no clip; only a playing source whose
            // clip is named Alarm counts.
            return Array.Exists(aircraft.GetComponents<AudioSource>(), a => a.clip != null && a.clip.name == "Alarm" && a.isPlaying);
        }

        [Fact]
        public void StartShowsTheInterstitialThenTheAircraftAtTheRouteStart()
        {
            var s = Session.Start();
            string ad = s.Do("click Play", "click Start");
            Assert.Contains("--- InterstitialWeb ---\nCountdown: Please wait : 5", ad);
            // Taken together, these two waits place the Close button's appearance between 5.5 s
            // and 6.1 s after Start, which is why other tests wait 6.1 before clicking Close.
            Assert.DoesNotContain("[Close]", s.Do("wait 5.5"));
            Assert.Contains("[Close] Close", s.Do("wait 0.6"));

            string hud = s.Do("click Close", "wait 1");
            Assert.DoesNotContain("InterstitialWeb", hud);
            Assert.Contains("Throttle: 0%\nAltitude: 0m\nGroundDist: 0m\nBrakes: OFF\nGearState: DOWN", hud);
            Assert.Contains("TutorialText: Hold the throttle up", hud);
            Assert.Equal("C-130 New", s.Aircraft.name);
            Assert.True(Vector3.Distance(new Vector3(0, 4.5f, 50), s.Aircraft.transform.position) < 0.1f);
            // Route 0's clear day preset, and the camera following from behind.
            Assert.Equal(1f, s.Scene.MainLight.intensity);
            Assert.False(s.Scene.Weather.Clouds[1].gameObject.activeSelf);
            Vector3 cam = s.Scene.MainCamera.transform.position;
            // The camera sits behind the spawn point (z below the aircraft's 50) and less than 60
            // units away.
            Assert.True(cam.z < 50 && Vector3.Distance(cam, s.Aircraft.transform.position) < 60);
        }

        [Fact]
        public void ThrottleBrakesGearAndControlsFlyTheAircraft()
        {
            var s = Session.Start();
            s.StartFlight();
            s.Do("axis Throttle 1", "wait 5");
            float rolling = s.Aircraft.ForwardSpeed;
            Assert.True(rolling > 10);

            // Throttle cut and brakes on the runway: the reverser pushes back and the aircraft stops.
            Assert.Contains("Brakes: ON", s.Do("axis Throttle -1", "axis Brakes 1", "wait 1.2"));
            // The third argument is a count of decimal places, so thrust must equal 10% of
            // MaxEngineThrust to three decimals within 1.2 s of the reverse command.
            Assert.Equal(0.1f * s.Aircraft.MaxEngineThrust, s.Aircraft.EngineThrust, 3);
            s.Do("wait 3");
            Assert.True(s.Aircraft.ForwardSpeed < 0.5f);

            // This is the takeoff: 22 s of full throttle on the runway, 1 s of Pitch -0.3 to
            // climb, then 5 s of level flight.
            string flying = s.Do("axis Brakes 0", "axis Throttle 1", "wait 22", "axis Pitch -0.3", "wait 1", "axis Pitch 0", "wait 5");
            Assert.True(s.Aircraft.Altitude > 20 && s.Aircraft.ForwardSpeed > 80);
            Assert.Contains("Throttle: 100%", flying);
            // The HUD shows the altitude rounded to whole metres with the F0 format.
            Assert.Contains("Altitude: " + s.Aircraft.Altitude.ToString("F0") + "m", flying);

            // The Gear axis is pulsed for 0.1 s and released, and the retraction must finish
            // within 2.5 s.
            Assert.Contains("GearState: UP", s.Do("axis Gear 1", "wait 0.1", "axis Gear 0", "wait 2.5"));
            Assert.False(s.Aircraft.transform.FindChild("Gear").gameObject.activeSelf);

            float heading = s.Aircraft.transform.eulerAngles.y;
            Quaternion aileron = s.Aircraft.transform.FindChild("Wing L/Aileron L").localRotation;
            s.Do("axis Roll 1", "axis Yaw 1", "wait 3");
            Assert.True(Quaternion.Angle(aileron, s.Aircraft.transform.FindChild("Wing L/Aileron L").localRotation) > 10);
            s.Do("axis Roll 0", "axis Yaw 0");
            Assert.True(s.Aircraft.transform.eulerAngles.y - heading > 5);
            // The engine sound follows the thrust and the wind sound the speed.
            AudioSource[] sounds = s.Aircraft.GetComponents<AudioSource>();
            // Index 0 is taken as the engine source and index 1 as the wind source, so the order
            // of the aircraft's AudioSource components matters.
            Assert.Equal(2f, sounds[0].pitch, 2);
            Assert.True(sounds[1].volume > 0.2f);
        }

        [Fact]
        public void TouchJoysticksAndButtonsSteerTheAircraft()
        {
            var s = Session.Start(touch: true);
            string hud = s.StartFlight();
            Assert.Contains("[ThrottleJoystick]", hud);
            // Throttle stays above 0.9 after the release, so the throttle stick keeps its setting.
            s.Do("touch ThrottleJoystick 0 0", "drag 0 1", "wait 2", "release");
            Assert.True(s.Aircraft.Throttle > 0.9f);

            s.Do("touch RollPitchJoystick 0 0", "drag 1 0");
            Assert.Equal(1f, s.Aircraft.RollInput, 2);
            s.Do("release", "wait 0.1");
            // Within 0.1 s of release the roll input has left 1, so the roll stick recentres.
            Assert.NotEqual(1f, s.Aircraft.RollInput);

            Assert.Contains("Brakes: ON", s.Do("click BrakesButton", "wait 0.1"));
            Assert.Contains("Brakes: OFF", s.Do("click BrakesButton", "wait 0.1"));

            // In the air the gear button raises the gear.
            s.Aircraft.transform.position = new Vector3(0, 300, 2000);
            s.Aircraft.rigidbody.velocity = new Vector3(0, 0, 100);
            // The 0.1 s wait lets the game see the aircraft airborne before the button is pressed.
            Assert.Contains("GearState: UP", s.Do("wait 0.1", "click GearButton", "wait 2.5"));
        }

        [Fact]
        public void AStallShowsItsWarningAndSoundsTheAlarm()
        {
            var s = Session.Start();
            s.StartFlight();
            s.TakeOff();
            // After takeoff: 4 s of flight, 1 s of full climb, then throttle cut and brakes for 13
            // s until the airspeed is lost.
            string stall = s.Do("wait 4", "axis Pitch -1", "wait 1", "axis Pitch 0", "axis Throttle -1", "axis Brakes 1", "wait 13");
            Assert.Contains("Warning: STALLING!", stall);
            Assert.Contains("Stall: STALL", stall);
            Assert.True(Alarm(s.Aircraft));
        }

        /// <summary>Places the flying aircraft and returns the warning it shows a moment later.</summary>
        static string WarningAhead(Session s, Vector3 position, Vector3 velocity, bool gearDown)
        {
            AircraftController a = s.Aircraft;
            a.transform.position = position;
            // The nose points along the velocity, so the aircraft flies straight along the given
            // path.
            a.transform.rotation = Quaternion.LookRotation(velocity);
            a.rigidbody.velocity = velocity;
            // Sets the gear by sending the Gear message directly, bypassing input, with 1f when
            // gearDown is true.
            a.SendMessage("Gear", gearDown ? 1f : 0f);
            s.Do("wait 1.2");
            // The label is read directly, so an empty string means that no warning is shown.
            return s.Scene.Menus.WarningMessageLabel.text;
        }

        [Fact]
        public void GroundAheadAndCollisionCourseWarnOnlyWhenTheyShould()
        {
            var s = Session.Start();
            s.StartFlight();
            s.TakeOff();
            // The aircraft dives at 60 m/s toward the ground from 150 m.
            Assert.Equal("PULL UP!", WarningAhead(s, new Vector3(0, 150, 2000), new Vector3(0, -60, 80), false));
            // Level flight at 200 m, heading along +z from this spot, must raise the collision
            // warning.
            Assert.Equal("COLLISION WARNING!", WarningAhead(s, new Vector3(250, 200, 2700), new Vector3(0, 0, 100), false));
            // Descending onto a runway: no warning with the gear down, PULL UP with it up.
            Assert.Equal("", WarningAhead(s, new Vector3(0, 40, 6000), new Vector3(0, -12, 60), true));
            Assert.Equal("PULL UP!", WarningAhead(s, new Vector3(0, 40, 6000), new Vector3(0, -12, 60), false));
        }

        [Fact]
        public void CheckpointsAreCollectedOrMissedAndTracked()
        {
            var s = Session.Start();
            s.StartFlight();
            string arrow = s.TakeOff();
            Assert.Contains("<ArrowCheckpoint arrow", arrow);

            // The first checkpoint is reached within 10 s of takeoff, and the message counts the
            // checkpoints left.
            Assert.Contains("Message: Checkpoint Collected! / Prepare for landing, only 2 checkpoints left", s.Do("wait 10"));

            // Climbing steeply passes over the second checkpoint.
            Assert.Contains("Message: Checkpoint Missed! / Prepare for landing, only 1 checkpoint left",
                s.Do("axis Pitch -1", "wait 1", "axis Pitch 0", "wait 8"));

            // The target is captured before tracking starts, so the camera is checked against that
            // checkpoint.
            Transform next = s.Scene.Routes.CrtTrackingPosition;
            Assert.Contains("[CamTrack] Track (#FFB200)", s.Do("click CamTrack", "wait 2.5"));
            Vector3 toNext = (next.position - s.Scene.MainCamera.transform.position).normalized;
            // A dot product above 0.9 means the camera looks within about 26 degrees of the
            // checkpoint.
            Assert.True(Vector3.Dot(s.Scene.MainCamera.transform.forward, toNext) > 0.9f);
            // Turning tracking off drops the colour tag from the button label.
            Assert.Contains("[CamTrack] Track\n", s.Do("click CamTrack", "wait 0.5"));
        }

        [Fact]
        public void ARouteOfOneCheckpointMarksItsLandingAreaOnceItIsPassed()
        {
            var s = Session.Start();
            // Routes 0 to 2 get three stars and route 3 gets a key with zero stars, so the fourth
            // level is unlocked.
            for (int i = 0; i < 4; i++) PlayerPrefs.SetInt("Route" + i, i < 3 ? 3 : 0);
            s.Do("click Play", "wait 0.1", "click Down");
            s.StartFlight("Level3");
            Assert.DoesNotContain("landing area marked", s.TakeOff());
            string passed = s.Do("wait 10");
            Assert.Contains("Message: Checkpoint Collected! / Land on the runway and stop in the marked area", passed);
            Assert.Contains(", landing area marked\n", passed);
        }

        [Fact]
        public void LandingInTheAreaCompletesTheRouteSavesStarsAndUnlocksTheNext()
        {
            var s = Session.Start();
            s.StartFlight();
            s.TakeOff();
            // After 16 s of flight the throttle is cut and the gear lowered, the aircraft glides
            // for 13 s, then brakes for 20 s to stop in the marked area.
            string landed = s.Do("wait 16", "axis Throttle -1", "axis Gear 1", "wait 0.1", "axis Gear 0", "wait 13", "axis Brakes 1", "wait 20");
            Assert.Contains("Message: Mission Complete!", landed);

            string summary = s.Do("wait 5");
            Assert.Contains("--- RouteSummaryMenu ---\nRouteSummary: Well done, you have your wings!", summary);
            Assert.Contains("<Star1 star at", summary);
            Assert.Contains("<Star3 star at", summary);
            Assert.Equal(3, PlayerPrefs.GetInt("Route0"));
            // The default of -1 proves that the key was written with 0 stars, which is what
            // unlocks the next route.
            Assert.Equal(0, PlayerPrefs.GetInt("Route1", -1));

            // Key Route1 is shown as Route 2, so Continue opens the route just unlocked.
            Assert.Contains("RouteInfo: Route 2: take off", s.Do("click Continue"));
        }

        [Fact]
        public void HittingTheGroundWrecksTheAircraftAndEndsTheRouteWithItsReason()
        {
            var s = Session.Start();
            s.StartFlight();
            s.TakeOff();
            // Pitch 1 for a second after takeoff dives the aircraft into the ground.
            s.Do("wait 2", "axis Pitch 1", "wait 1", "axis Pitch 0", "wait 1");
            AircraftController a = s.Aircraft;
            Assert.Equal("You hit the ground with the fuselage!", a.Crashed);
            Assert.True(a.transform.FindChild("Explosion").GetComponent<ParticleSystem>().isPlaying);
            Assert.False(a.transform.FindChild("ParentColliders").gameObject.activeSelf);
            GameObject wreck = GameObject.Find("WRECK_TEMP_OBJECT");
            // The wreck object's parts carry their own Rigidbody components.
            Assert.NotNull(wreck.transform.FindChild("Wing L").GetComponent<Rigidbody>());

            string summary = s.Do("wait 4");
            Assert.Contains("RouteSummary: You hit the ground with the fuselage!\n", summary);
            Assert.DoesNotContain("Star1", summary);
            // Parentheses mark a button that doesn't respond, so Continue is disabled after a
            // crash.
            Assert.Contains("(Continue)", summary);
            // A crash saves no progress, so the next route stays locked.
            Assert.False(PlayerPrefs.HasKey("Route1"));
        }

        [Fact]
        public void EscapePausesResumeGoesOnRestartBriefsAndMainMenuResets()
        {
            var s = Session.Start();
            s.StartFlight();
            s.Do("axis Throttle 1", "wait 3");
            Assert.StartsWith("--- PauseMenu ---", s.Do("key Escape"));
            Assert.Equal(0f, Time.timeScale);
            Vector3 paused = s.Aircraft.transform.position;
            s.Do("wait 1");
            // With the time scale at zero, a second of waiting must leave the position exactly
            // unchanged.
            Assert.Equal(paused, s.Aircraft.transform.position);

            Assert.StartsWith("--- InGame ---", s.Do("click Resume", "wait 1"));
            Assert.True(s.Aircraft.transform.position.z > paused.z + 1);

            Assert.StartsWith("--- RouteBriefingMenu ---\nRouteInfo: Flight school", s.Do("key Escape", "click Restart"));

            AircraftController old = s.Aircraft;
            Assert.StartsWith("--- MainMenu ---", s.Do("click Start", "wait 6.1", "click Close", "wait 1", "key Escape", "click MainMenu", "wait 0.5"));
            // The == operator is used rather than Assert.Null, so a destroyed aircraft counts as
            // null, as Unity objects compare.
            Assert.True(old == null);
            Assert.True(Vector3.Distance(new Vector3(0, 4.5f, 50), s.Aircraft.transform.position) < 0.1f);
            Assert.Equal(0, s.Scene.Routes.IdxCrtRoute);
        }

        [Fact]
        public void FreeFlightStartsWithNoCheckpointsArrowOrStars()
        {
            var s = Session.Start();
            PlayerPrefs.SetInt("Route20", 0);
            // The menu reads Route20 only at start, so the session is restarted and replaced.
            s = s.Restart();
            string hud = s.Do("click FreeFlight", "wait 6.1", "click Close", "wait 1");
            Assert.Contains("GearState: DOWN", hud);
            Assert.DoesNotContain("ArrowCheckpoint", hud);
            Assert.Null(s.Scene.Routes.CrtTrackingPosition);
            Assert.Equal(FlightRoutesManager.IdxFreeflightRoute, s.Scene.Routes.IdxCrtRoute);
            Assert.Contains("Analytics screen: Level: Free Flight", string.Join("\n", Engine.Log));
        }

        [Fact]
        public void CameraOrbitsInMenusFollowsInFlightAndShakesOnTheRoughRoad()
        {
            var s = Session.Start();
            Transform cam = s.Scene.MainCamera.transform;
            Vector3 before = cam.position;
            s.Do("wait 2");
            Assert.True(Vector3.Distance(before, cam.position) > 1);

            s.StartFlight();
            s.Do("axis Throttle 1", "wait 8");
            // DeltaAngle maps eulerAngles.z into -180..180, so a roll of 359.9 reads as -0.1. The
            // precision argument rounds to one decimal, so any roll of at least about 0.05 degrees
            // counts as shaking on the runway.
            Assert.NotEqual(0f, Mathf.DeltaAngle(0, cam.eulerAngles.z), 1);
            s.Do("wait 12");
            // After 20 s the aircraft has left the rough runway, and the roll rounds to 0.0.
            Assert.Equal(0f, Mathf.DeltaAngle(0, cam.eulerAngles.z), 1);
            Vector3 behind = s.Aircraft.transform.position - cam.position;
            Assert.True(behind.z > 20 && Vector3.Dot(cam.forward, behind.normalized) > 0.9f);
        }
    }
}
