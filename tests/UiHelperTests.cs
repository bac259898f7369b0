/*
 * Tests the UI helper scripts in small scenes built after Engine.Reset: a key-bound button that
 * tints its label and activates a panel, a language popup filled from Localization, and the sizes
 * CamUI reads from the camera on the UI layer.
 */
using UnityEngine;
using Xunit;
using static Game.Tests.SceneKit;

namespace Game.Tests
{
    /// <summary>Job 19: the UI helper scripts in a small UI scene.</summary>
    public class UiHelperTests
    {
        [Fact]
        public void KeyBindingPressesAndClicksTheButtonWhichShowsItsTargetAndGreysOutWhileDisabled()
        {
            Engine.Reset();
            GameObject root = Root();
            GameObject panel = Obj("Panel", root);
            panel.SetActive(false);
            GameObject go = Obj("Button", root);
            // With its collider disabled, the button starts in its disabled colour, as the first
            // assert checks.
            go.AddComponent<BoxCollider>().enabled = false;
            UILabel label = go.AddComponent<UILabel>();
            label.color = Color.yellow;
            var button = go.AddComponent<UIButton>();
            button.tweenTarget = go;
            button.pressed = Color.red;
            go.AddComponent<UIButtonActivate>().target = panel;
            go.AddComponent<UIButtonKeyBinding>().keyCode = KeyCode.Return;
            root.SetActive(true);
            Assert.True(label.color == button.disabledColor);

            // Enabling the button brings back the label's yellow; each colour change is given 0.3
            // s.
            button.isEnabled = true;
            Engine.Run(0.3f);
            Assert.True(label.color == Color.yellow);
            // Holding Return shows the pressed red and leaves the panel hidden; releasing it
            // clicks, which activates the panel.
            Engine.SetKey(KeyCode.Return, true);
            Engine.Run(0.3f);
            Assert.True(label.color == Color.red && !panel.activeSelf);
            Engine.SetKey(KeyCode.Return, false);
            Engine.Run(0.3f);
            Assert.True(label.color == Color.yellow && panel.activeSelf);

            // Disabled again, the held key leaves the disabled colour and the collider is off.
            button.isEnabled = false;
            Engine.SetKey(KeyCode.Return, true);
            Engine.Run(0.3f);
            Assert.True(label.color == button.disabledColor && !go.collider.enabled);
        }

        [Fact]
        public void LanguageSelectionListsTheLanguagesAndSetsTheChosenOne()
        {
            Engine.Reset();
            GameObject root = Root();
            var localization = Add<Localization>("Localization", root);
            // The null language is skipped and the placeholder item replaced, so the popup lists
            // English and Deutsch only.
            localization.languages = new[] { new TextAsset("English"), null, new TextAsset("Deutsch") };
            localization.currentLanguage = "Deutsch";
            var popup = Add<UIPopupList>("Language", root);
            popup.items.Add("Placeholder");
            popup.gameObject.AddComponent<LanguageSelection>();
            root.SetActive(true);
            Engine.Frame();
            Assert.Equal(new[] { "English", "Deutsch" }, popup.items);
            Assert.Equal("Deutsch", popup.selection);

            // Choosing in the popup sets Localization.instance's current language.
            popup.selection = "English";
            Assert.Equal("English", Localization.instance.currentLanguage);
        }

        [Fact]
        public void CamUITakesItsSizesFromTheCameraOnTheUILayer()
        {
            Engine.Reset();
            GameObject root = Root();
            Add<Camera>("Main Camera", root).tag = "MainCamera";
            var cam = Add<Camera>("UI Camera", root);
            cam.gameObject.layer = LayerMask.NameToLayer("UI");
            cam.orthographic = true;
            // Orthographic size 1 gives a height of 2 world units, and the widths follow the
            // screen's aspect: on a 16:9 screen HalfWidth is about 1.78 and Width about 3.56.
            cam.orthographicSize = 1;
            root.SetActive(true);

            // CamUI looks its camera up once a process, on first use: nothing else uses it before this test.
            Assert.Same(cam, CamUI.Camera);
            Assert.Equal(2f, CamUI.Height);
            Assert.Equal(1f, CamUI.HalfHeight);
            Assert.Equal((float)Screen.width / Screen.height, CamUI.HalfWidth, 4);
            Assert.Equal(2f * Screen.width / Screen.height, CamUI.Width, 4);
        }
    }
}
