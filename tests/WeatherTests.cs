using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeatherTests
    {
        [Fact]
        public void TheStormRouteBuildsItsSkyRainsWithOneSoundThundersAndFollowsTheCamera()
        {
            var s = Session.Start();
            TimeWeatherManager w = s.Scene.Weather;
            Assert.True(w.Clouds[0].gameObject.activeSelf);   // the menus' evening
            Assert.False(w.Rain.gameObject.activeSelf);

            // Route 3 takes preset 3, the storm; its dome and fog heights and its water colour show it applied.
            TimeWeatherManager.Preset storm = w.TimeWeatherPresets[3];
            storm.DomeHeight = 9000;
            storm.DomeFogHeight = 1500;
            storm.WaterMainColor = Color.red;
            PlayerPrefs.SetInt("Route0", 1);
            PlayerPrefs.SetInt("Route3", 0);
            s.Do("click Play", "wait 0.1");
            s.StartFlight("Level4");
            Assert.Equal(53, w.SkyDome.mesh.vertexCount);
            Assert.Equal(9000, w.SkyDome.mesh.vertices[0].y);
            Assert.Equal(1500, w.SkyDomeFogs[1].mesh.vertices[0].y);
            Assert.Equal(storm.MainLightIntensity, w.MainLight.intensity);
            Assert.Equal(storm.AmbientLightColor, RenderSettings.ambientLight);
            Assert.Equal(Color.red, w.Water.sharedMaterial.GetColor("_Color"));
            Assert.True(w.Clouds[1].isPlaying && w.Rain.isPlaying && w.Lightning.isPlaying);
            Assert.False(w.Clouds[0].gameObject.activeSelf || w.Snow.gameObject.activeSelf);
            AudioSource rain = Assert.Single(w.GetComponents<AudioSource>());
            Assert.True(rain.isPlaying && rain.loop);

            // The bolts strike 1.7 km away on the right: the mid-distance thunder, panned right, a flash.
            Thunder thunder = null;
            for (int i = 0; i < 40 && thunder == null; i++)
            {
                s.Do("wait 0.1");
                thunder = w.GetComponentInChildren<Thunder>();
            }
            AudioSource sound = thunder.GetComponent<AudioSource>();
            Assert.Equal("Thunder Mid", sound.clip.name);
            Assert.Equal(0.25f, sound.pan);
            Assert.True(w.MainLight.intensity > 1);
            s.Do("wait 3.1");
            Assert.True(thunder == null);
            Assert.Equal(storm.MainLightIntensity, w.MainLight.intensity);

            // The sky moves with the camera, the clouds lead it, the rain falls ahead of it.
            s.Do("axis Throttle 1", "wait 20");
            Vector3 cam = s.Scene.MainCamera.transform.position;
            Assert.Equal(new Vector3(cam.x, 0, cam.z), w.transform.position);
            Assert.True(w.Clouds[1].transform.position.z > cam.z + 100);
            Assert.InRange(w.Rain.transform.position.y - cam.y, 95, 105);
            Assert.True(w.Rain.transform.position.z > cam.z + 50);

            // Starting the stormy route again keeps one rain sound; the main menu's clear sky stops it.
            s.Do("key Escape", "click Restart", "click Start", "wait 6.1", "click Close", "wait 1");
            Assert.Same(rain, Assert.Single(w.GetComponents<AudioSource>()));
            s.Do("key Escape", "click MainMenu", "wait 1");
            Assert.False(w.Rain.gameObject.activeSelf);
            Assert.Empty(w.GetComponents<AudioSource>());
        }
    }
}
