/*
 * Tests the tutorial steps and EventTrigger in the full example. One test flies route 0 and polls
 * the HUD until the tutorial steps appear. The other builds triggers at z 3000 and moves them onto
 * the aircraft and back, each move followed by 0.1 s, so that the trigger sees an enter and an
 * exit. Listeners name a receiver, a method and flags for waking an inactive receiver or sending
 * an object, and the screen text shows the effects.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        [Fact]
        public void Route0sTriggersShowTheTutorialStepsWithASoundAsTheAircraftFlies()
        {
            var s = Session.Start();
            s.StartFlight();
            s.TakeOff();
            const string step = "TutorialText: Fly through the checkpoints; the arrow points at the next one.";
            string hud = "";
            // Polls in 0.1 s steps for up to 10 s until the step appears.
            for (int i = 0; i < 100 && !hud.Contains(step); i++)
                hud = s.Do("wait 0.1");
            Assert.Contains(step, hud);
            // When the step appears, the aircraft is playing the Tutorial clip.
            Assert.True(Array.Exists(s.Aircraft.GetComponents<AudioSource>(), a => a.clip != null && a.clip.name == "Tutorial" && a.isPlaying));
            Assert.Contains("TutorialText: Lower the gear before landing.", s.Do("wait 25"));
        }

        /// <summary>
        /// Builds one trigger, 100 a side, under an inactive root at z 3000, away from the
        /// aircraft; the BoxCollider is read but never added here, so it has to come with the
        /// EventTrigger.
        /// </summary>
        static EventTrigger Trigger(bool oneShot, bool onExit, params EventTrigger.Listeners[] listeners)
        {
            var root = new GameObject("Test triggers");
            root.SetActive(false);
            var go = new GameObject("Trigger");
            go.transform.parent = root.transform;
            go.transform.position = new Vector3(0, 0, 3000);
            var trigger = go.AddComponent<EventTrigger>();
            go.GetComponent<BoxCollider>().isTrigger = true;
            go.GetComponent<BoxCollider>().size = new Vector3(100, 100, 100);
            trigger.m_oneShot = oneShot;
            trigger.m_onTriggerEnter = !onExit;
            trigger.m_onTriggerExit = onExit;
            trigger.m_listeners = listeners;
            root.SetActive(true);
            return trigger;
        }

        /// <summary>
        /// wake sets m_enableDisabledGO, letting the call reach an inactive receiver.
        /// </summary>
        static EventTrigger.Listeners Call(GameObject receiver, string function, bool wake = false)
        {
            return new EventTrigger.Listeners { m_reciever = receiver, m_functionName = function, m_enableDisabledGO = wake };
        }

        static void Over(Session s, EventTrigger trigger)
        {
            trigger.transform.position = s.Aircraft.transform.position;
            s.Do("wait 0.1");
        }

        static void Away(Session s, EventTrigger trigger)
        {
            trigger.transform.position = new Vector3(0, 0, 3000);
            s.Do("wait 0.1");
        }

        /// <summary>
        /// Over and then Away: the trigger sees both the enter and the exit.
        /// </summary>
        static void Pass(Session s, EventTrigger trigger)
        {
            Over(s, trigger);
            Away(s, trigger);
        }

        [Fact]
        public void EventTriggersSendOnEnterOrExitOnceWhenOneShotWakeReceiversAndPassTheStep()
        {
            var s = Session.Start();
            s.StartFlight();
            MenusManager menus = s.Scene.Menus;
            GameObject m = menus.gameObject, tutorial = Tutorial.instance.gameObject;
            // hide sends on enter and every time; show sends on exit and only once.
            EventTrigger hide = Trigger(false, false, Call(m, "HideArrow"), Call(m, "HideMessages"), Call(m, "ShowFire"));
            EventTrigger show = Trigger(true, true, Call(m, "ShowArrow"), Call(m, "ShowMessages"), Call(m, "HideFire"));

            Pass(s, hide);
            Assert.False(menus.ArrowCheckpoint.activeSelf || menus.MessageLabel.gameObject.activeSelf);
            s.Do("wait 1");
            Assert.True(menus.m_fireParticle.GetComponent<ParticleSystem>().particleCount > 0);   // it plays on activation
            Over(s, show);
            Assert.True(menus.m_fireParticle.activeSelf);   // it sends on exit only
            Away(s, show);
            Assert.True(menus.ArrowCheckpoint.activeSelf && menus.MessageLabel.gameObject.activeSelf);
            Assert.False(menus.m_fireParticle.activeSelf);
            Pass(s, hide);
            Pass(s, show);
            Assert.True(menus.m_fireParticle.activeSelf);   // the one-shot is spent, the other sends again

            // With the tutorial inactive and no wake flag, DisableTutorial leaves it off and the
            // earlier tutorial text stays on the HUD.
            tutorial.SetActive(false);
            Pass(s, Trigger(false, false, Call(tutorial, "DisableTutorial")));
            Assert.False(tutorial.activeSelf);
            Assert.Contains("TutorialText: Hold the throttle up", s.Player.Screen());
            // With wake set, InitializeTutorial reaches the inactive tutorial, which becomes
            // active and clears the text.
            EventTrigger init = Trigger(false, false, Call(tutorial, "InitializeTutorial", true));
            Pass(s, init);
            Assert.True(tutorial.activeSelf);
            Assert.DoesNotContain("TutorialText", s.Player.Screen());
            // m_sendObject passes the Landing step to ShowStep as its argument.
            var landing = new EventTrigger.Listeners { m_reciever = tutorial, m_functionName = "ShowStep", m_objectName = Tutorial.TutorialSteps.Landing, m_sendObject = true };
            EventTrigger step = Trigger(true, false, landing);
            Pass(s, step);
            Assert.Contains("TutorialText: Touch down on the runway, brake and stop in the marked area.", s.Player.Screen());
            // Reinitialising and then passing the spent one-shot step leaves no tutorial text.
            Pass(s, init);
            Pass(s, step);
            Assert.DoesNotContain("TutorialText", s.Player.Screen());

            // A one-shot GameOver brings up the altitude-limit summary within 5 s.
            Pass(s, Trigger(true, false, Call(m, "GameOver")));
            Assert.Contains("RouteSummary: You went over the altitude limit!", s.Do("wait 5"));
        }
    }
}
