/*
 * Drives the mission scripts through the running engine. Each test builds a small scene under an
 * inactive root with the SceneKit helpers, sets the script's fields, activates the root, then
 * sends the script's messages by name with SendMessage and advances time. Fields are set while the
 * root is inactive so that the scripts already see them when activation starts them. Tests that
 * need the game's flight start a Session and its flight, and read results from the screen text
 * that Do returns or from the aircraft. The others call Engine.Reset and step the engine with
 * Engine.Run or Engine.Frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.SceneKit;

namespace Game.Tests
{
    /// <summary>Job 17: the mission scripts, each in a small scene beside the example's, sent their messages as EventTriggers send them.</summary>
    public class MissionTests
    {
        [Fact]
        public void AgentDropLandsItsAgentWhileTheCameraFollowsAndWinsTheMissionOnce()
        {
            // A fresh Session has its own PlayerPrefs file and no saved progress; StartFlight
            // clicks through to the route's flight, so the aircraft, main camera and HUD exist
            // before the mission objects are added.
            var s = Session.Start();
            s.StartFlight();
            GameObject root = Root();
            // The drop sits 300 up and 2000 ahead; the plane starts at z 2500 and its target is at
            // z 3000, 200 higher.
            var drop = Add<AgentDrop>("AgentDrop", root, new Vector3(0, 300, 2000));
            GameObject plane = Obj("Plane", root, new Vector3(0, 200, 2500));
            drop.m_plane = plane.transform;
            drop.m_targetForPlane = Obj("PlaneTarget", root, new Vector3(0, 400, 3000)).transform;
            drop.m_targetToLand = Obj("LandTarget", root, new Vector3(0, 0, 2100)).transform;
            // The agent prefab sits under a separate Prefabs root that Root leaves inactive, so
            // the only active Agent objects are the clones counted below.
            drop.m_agentPrefab = Obj("Agent", Root("Prefabs"));
            drop.agentDropSpeed = 2;
            drop.planeSpeed = 50;
            root.SetActive(true);
            s.Do("wait 0.1");
            // After activation the plane is expected to stay hidden until FindPlane is sent.
            Assert.False(plane.activeSelf);
            drop.SendMessage("FindPlane");
            s.Do("wait 1");
            // If the plane moves at planeSpeed straight at its target, one second covers 50 units,
            // about 46 of them along z because of the 200 rise over 500, which puts it near z
            // 2546; the check asks for more than 2540.
            Assert.True(plane.activeSelf && plane.transform.position.z > 2540);

            drop.SendMessage("DeployAgent");
            // DeployAgent is sent twice so that the completion message and the single clone below
            // show a repeat has no second effect.
            drop.SendMessage("DeployAgent");
            Assert.Contains("Message: Mission Complete!", s.Do("wait 0.1"));
            // The main camera's SmoothFollow is expected to be retargeted onto the spawned agent.
            Transform agent = Camera.main.GetComponent<SmoothFollow>().Target;
            Assert.Equal("Agent(Clone)", agent.name);
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Agent(Clone)");
            s.Do("wait 3");
            // Three seconds later the agent has to be within one unit of the landing target.
            Assert.True(Vector3.Distance(agent.position, drop.m_targetToLand.position) < 1);
        }

        [Fact]
        public void FailEngineHoldsTheThrottleAtZeroAndBlinksItsLightInCycles()
        {
            var s = Session.Start();
            s.StartFlight();
            // The throttle is raised and held first, so that the failure's cut to zero shows even
            // though the axis stays at 1.
            s.Do("axis Throttle 1", "wait 2");
            GameObject root = Root();
            var fail = Add<FailEngine>("FailEngine", root);
            fail.m_lightning = Obj("Lightning", root);
            // The lightning starts inactive, so StrikeLightning's activation of it can be
            // asserted.
            fail.m_lightning.SetActive(false);
            var light = Add<UISprite>("EngineLight", Obj("EngineLightHolder", root));
            var blink = light.gameObject.AddComponent<SpriteColorChange>();
            blink.m_finalColor = Color.red;
            blink.m_colorChangeSpeed = 5;
            // The blink goes toward red, so the light's green channel serves as the gauge below: 1
            // when white, near 0 when red.
            blink.m_blinkSpeed = 0.5f;
            fail.m_engineLight = blink;
            // With 3 s of failure and 2 s of normal flight, the failure after the strike covers 0
            // to 3 s, normal flight 3 to 5 s and the next failure starts at 5 s, which the checks
            // at 4 s and 6 s rely on.
            fail.m_engineRestartTime = 3;
            fail.m_normalFlightTime = 2;
            root.SetActive(true);
            s.Do("wait 0.1");
            fail.SendMessage("StrikeLightning");
            Assert.True(fail.m_lightning.activeSelf);

            // throttle keeps the highest throttle seen, red the lowest green, and white the
            // highest green from 0.75 s on, so one 2.5 s pass sees both the red of a blink and its
            // return toward white.
            float throttle = 0, red = 1, white = 0;
            for (int i = 0; i < 10; i++)
            {
                Engine.Run(0.25f);
                throttle = Mathf.Max(throttle, s.Aircraft.Throttle);
                red = Mathf.Min(red, light.color.g);
                if (i >= 2) white = Mathf.Max(white, light.color.g);
            }
            Assert.True(throttle < 0.05f && red < 0.2f && white > 0.8f);
            // At 4 s the engine is in its normal flight, so the light is white and the held axis
            // lifts the throttle again.
            Engine.Run(1.5f);
            Assert.True(light.color == Color.white && s.Aircraft.Throttle > 0.3f);
            // At 6 s the normal flight is over and the engine has failed again.
            Engine.Run(2);
            Assert.True(s.Aircraft.Throttle < 0.05f && light.color != Color.white);
        }

        [Fact]
        public void FlareShooterCountsItsRoundsAndEndsTheGameAfterTheLast()
        {
            var s = Session.Start();
            s.StartFlight();
            GameObject root = Root();
            var shooter = Add<FlareShooter>("FlareShooter", root, new Vector3(0, 10, 1000));
            // The flare prefab gets a Rigidbody, so each fired clone can be found and its velocity
            // read below.
            shooter.m_flare = Obj("Flare", Root("Prefabs"));
            shooter.m_flare.AddComponent<Rigidbody>();
            shooter.m_messageLabel = Add<UILabel>("FlaresLabel", root);
            shooter.m_numberRounds = 3;
            shooter.m_timeBetweenRounds = 2;
            shooter.m_speed = 500;
            root.SetActive(true);
            // StartShooting is sent twice; the round counts below show only one sequence of three
            // rounds runs.
            shooter.SendMessage("StartShooting");
            shooter.SendMessage("StartShooting");

            // At 2 s between rounds, 1/3 at 2.5 s and 3/3 at 6.5 s fit rounds fired at about 2, 4
            // and 6 s.
            s.Do("wait 2.5");
            Assert.Equal("Flares: 1/3", shooter.m_messageLabel.text);
            // Fired flares are children of the shooter and move upward.
            Assert.True(shooter.GetComponentInChildren<Rigidbody>().velocity.y > 0);
            s.Do("wait 4");
            Assert.Equal("Flares: 3/3", shooter.m_messageLabel.text);
            Assert.Equal(3, shooter.GetComponentsInChildren<Rigidbody>().Length);
            // The game is not yet over after the last round; two more seconds end it with the
            // runway message.
            Assert.Null(s.Aircraft.Crashed);
            s.Do("wait 2");
            Assert.Equal("You did not get to the runway in time", s.Aircraft.Crashed);
        }

        [Fact]
        public void MissileShooterFiresRolledMissilesThatPointAlongTheirFlightAndExpire()
        {
            // No session here: only the engine, the launcher and the prefab take part.
            Engine.Reset();
            GameObject root = Root();
            GameObject launcher = Obj("Launcher", root);
            var shooter = Add<MissileShooter>("MissileShooter", launcher, new Vector3(0, 0, 100));
            shooter.m_flare = Obj("Missile", Root("Prefabs"));
            shooter.m_flare.AddComponent<Rigidbody>();
            // Each missile clone carries a MissileBullet with a three-second life, which the last
            // check relies on.
            shooter.m_flare.AddComponent<MissileBullet>().m_lifeTime = 3;
            shooter.m_speed = 1000;
            shooter.m_timeBetweenRounds = 1;
            // m_autoShoot starts firing on activation, with no message sent.
            shooter.m_autoShoot = true;
            root.SetActive(true);

            // At one round a second, three missiles in 2.5 s fit shots at about 0, 1 and 2 s;
            // their RocketParent is found under the launcher, the shooter's parent.
            Engine.Run(2.5f);
            Transform rockets = launcher.transform.FindChild("RocketParent");
            Assert.Equal(3, rockets.childCount);
            foreach (Transform missile in rockets)
            {
                Vector3 v = missile.rigidbody.velocity;
                // A dot product above 0.999 between a missile's forward and its normalised
                // velocity means they are less than about 2.6 degrees apart.
                Assert.True(Vector3.Dot(missile.forward, v.normalized) > 0.999f);
            }
            // Differing x velocities show the missiles are not all fired in one direction, and the
            // shooter's own roll has to stay within 30 degrees either side.
            Assert.True(rockets.Cast<Transform>().Select(m => m.rigidbody.velocity.x).Distinct().Count() > 1);
            Assert.InRange(Mathf.DeltaAngle(0, shooter.transform.eulerAngles.z), -30f, 30f);

            // Started again within a round's wait: one cycle fires, a missile a second, into a new parent.
            shooter.StopShooting();
            // The restart comes 0.1 s after the stop, well inside a round's one-second wait.
            Engine.Run(0.1f);
            shooter.StartShooting();
            Engine.Run(1.05f);
            // Both parents share the name RocketParent, so Last picks the newer one.
            Transform again = launcher.transform.Cast<Transform>().Last(t => t.name == "RocketParent");
            Assert.Equal(2, again.childCount);
            shooter.StopShooting();
            // Four seconds after stopping, past the 3 s lifetime, every missile in both parents is
            // gone.
            Engine.Run(4);
            Assert.Equal(0, rockets.childCount + again.childCount);
        }

        [Fact]
        public void WaterRefillShowsTheAbsorberAndDispencerLeavingEndsTheGameAndTheDropWins()
        {
            var s = Session.Start();
            s.StartFlight();
            // The aircraft's ComponentHolder holds the absorber and dispenser objects that the
            // area's messages show and hide.
            ComponentHolder holder = s.Aircraft.GetComponent<ComponentHolder>();
            GameObject root = Root();
            var area = Add<WaterRefillArea>("RefillArea", root, s.Aircraft.transform.position);
            // A 100 by 50 by 100 trigger centred on the aircraft puts the aircraft inside from the
            // start; m_insideArea is read after a physics step.
            Trigger(area.gameObject, new Vector3(100, 50, 100));
            root.SetActive(true);
            s.Do("wait 0.1");
            Assert.True(area.m_insideArea);

            // Each Start message shows its object and each End hides it, checked at once with no
            // frame between.
            area.SendMessage("RefillStart");
            Assert.True(holder.m_waterAbsorber.activeSelf);
            area.SendMessage("RefillEnd");
            Assert.False(holder.m_waterAbsorber.activeSelf);
            area.SendMessage("WaterDropStart");
            Assert.True(holder.m_waterDispencer.activeSelf);
            area.SendMessage("WaterDropEnd");
            Assert.False(holder.m_waterDispencer.activeSelf);
            Assert.Contains("Message: Mission Complete!", s.Do("wait 0.1"));

            area.SendMessage("RefillStart");
            // Moving the area 500 along z, ten times the box's half-depth of 50, puts the aircraft
            // outside while a refill is under way, and leaving then ends the game with the refill
            // message.
            area.transform.position += new Vector3(0, 0, 500);
            s.Do("wait 0.1");
            Assert.False(area.m_insideArea);
            Assert.Equal("You have to stay close to the ocean to refill your entire tank.", s.Aircraft.Crashed);
        }

        [Fact]
        public void WaterRefillTankBlinksOnceShownAndScalesItsLightWithTheDistance()
        {
            var s = Session.Start();
            s.StartFlight();
            Vector3 at = s.Aircraft.transform.position;
            GameObject root = Root();
            var tank = Add<WaterRefillTank>("Tank", root);
            tank.m_frontLight = Add<UISprite>("FrontLight", tank.gameObject);
            // The front light's x scale starts at 100 and is then set by where the aircraft is
            // between m_from and m_target.
            tank.m_frontLight.transform.localScale = new Vector3(100, 20, 1);
            var blink = tank.m_frontLight.gameObject.AddComponent<SpriteColorChange>();
            blink.m_finalColor = Color.blue;
            blink.m_colorChangeSpeed = 5;
            blink.m_blinkSpeed = 0.5f;
            // From is 50 behind the aircraft and Target 150 ahead, a 200-unit span.
            tank.m_from = Obj("From", root, at - new Vector3(0, 0, 50)).transform;
            tank.m_target = Obj("Target", root, at + new Vector3(0, 0, 150)).transform;
            // The tank starts inactive, so EnableObject is what shows it.
            tank.gameObject.SetActive(false);
            root.SetActive(true);

            tank.EnableObject();
            s.Do("wait 0.3");
            // The values fit a scale of 100 times the aircraft's distance from m_from over the
            // 200-unit span: 50 of 200 gives 25 here, and after the 50-unit move 100 of 200 gives
            // 50.
            Assert.Equal(25f, tank.m_frontLight.transform.localScale.x, 3);
            // Red below 0.5 shows the blink has already moved toward blue.
            Assert.True(tank.m_frontLight.color.r < 0.5f);
            s.Aircraft.transform.position = at + new Vector3(0, 0, 50);
            s.Do("wait 0.02");
            Assert.Equal(50f, tank.m_frontLight.transform.localScale.x, 3);
            tank.DisableObject();
            // DisableObject hides the tank and resets the light to white at once.
            Assert.True(!tank.gameObject.activeSelf && tank.m_frontLight.color == Color.white);
        }

        [Fact]
        public void WindManagerPushesABodyInAlternatingGusts()
        {
            Engine.Reset();
            GameObject root = Root();
            var wind = Add<WindManager>("Wind", root);
            // A 1000-unit trigger around the origin holds the body for the whole run.
            Trigger(wind.gameObject, new Vector3(1000, 1000, 1000));
            wind.m_maxSideWindPower = 30;
            wind.m_minimumWindTime = 1;
            wind.m_maximumWindTime = 2;
            // A body of two colliders keeps one gust loop.
            var body = Add<Rigidbody>("Body", root);
            body.gameObject.AddComponent<BoxCollider>();
            Obj("Wing", body.gameObject).AddComponent<BoxCollider>();
            body.useGravity = false;
            // The body moves along z without gravity, so any x velocity can only come from the
            // wind.
            body.velocity = new Vector3(0, 0, 20);
            root.SetActive(true);

            float right = -1, left = -1;
            // Up to 600 frames: first the time the x velocity passes +1 is noted, then a later
            // time it passes -1, and the loop stops once both are seen.
            for (int frame = 0; frame < 600 && left < 0; frame++)
            {
                Engine.Frame();
                if (right < 0 && body.velocity.x > 1) right = Time.time;
                if (right > 0 && body.velocity.x < -1) left = Time.time;
            }
            Assert.True(right > 0 && left > right);
            // The gusts push sideways only, so the z speed stays at 20.
            Assert.Equal(20f, body.velocity.z, 3);
        }

        [Fact]
        public void AutoAreaFliesOnFullThrottleInsideAndHandsBackWithTheThrottleZeroed()
        {
            var s = Session.Start();
            s.StartFlight();
            AircraftController aircraft = s.Aircraft;
            var input = aircraft.GetComponent<AircraftUserInput>();
            GameObject blur = Obj("PropellersBlur", aircraft.gameObject);
            // A blur child listed in a PropellersBlur lets the test see the blur hidden during
            // auto flight.
            aircraft.gameObject.AddComponent<PropellersBlur>().m_propellersBlur = new[] { blur };
            GameObject root = Root();
            var area = Add<AutoArea>("AutoArea", root, aircraft.transform.position + new Vector3(0, 0, 1000));
            Trigger(area.gameObject, new Vector3(100, 50, 200));
            // A body without input passes through the area before the aircraft is in it.
            var bird = Add<Rigidbody>("Bird", root, area.transform.position + new Vector3(0, 20, 90));
            bird.gameObject.AddComponent<BoxCollider>();
            bird.useGravity = false;
            // The bird starts 90 along z inside the box's half-depth of 100, so at 100 a second it
            // leaves after about 0.1 s, well before the area is moved over the aircraft.
            bird.velocity = new Vector3(0, 0, 100);
            root.SetActive(true);
            s.Do("wait 0.5");
            // 50 ahead of the aircraft is within the box's half-depth of 100, so the aircraft is
            // now inside.
            area.transform.position = aircraft.transform.position + new Vector3(0, 0, 50);

            s.Do("wait 5");
            Assert.True(input.InAutoMode && aircraft.Throttle == 1 && aircraft.ForwardSpeed > 5);
            Assert.False(blur.activeSelf || aircraft.m_usePropellers);
            // The throttle axis is held at 1 through the hand-back; auto mode ending with the
            // throttle at 0 and ZeroThrottle set shows the held axis is not applied once auto mode
            // ends.
            s.Do("axis Throttle 1", "wait 9");
            Assert.False(input.InAutoMode);
            Assert.True(input.ZeroThrottle && aircraft.Throttle == 0);
            // ShowBlur is called directly to check the blur object comes back.
            aircraft.GetComponent<PropellersBlur>().ShowBlur();
            Assert.True(blur.activeSelf);
        }

        [Fact]
        public void SlowTimeSetsTheTimeScale()
        {
            Engine.Reset();
            GameObject root = Root();
            var slow = Add<SlowTime>("SlowTime", root);
            slow.m_timeScale = 0.5f;
            root.SetActive(true);
            // One frame after activation the time scale is already 0.5.
            Engine.Frame();
            Assert.Equal(0.5f, Time.timeScale);
            slow.m_timeScale = 0.2f;
            Engine.Run(1);
            Assert.Equal(0.2f, Time.timeScale);
            // deltaTime over unscaledDeltaTime equals the scale, so the engine applies it to frame
            // time.
            Assert.Equal(0.2f, Time.deltaTime / Time.unscaledDeltaTime, 3);
        }
    }
}
