// Unity's part: the player's typed input, turned into what Unity and NGUI's UICamera would do (presses,
// clicks, drags, keys, axes, frames of 1/60 s), and the screen printed as text after each command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Host
{
    public class Player
    {
        public const string Commands = "click NAME | slide NAME VALUE | check NAME on|off | key KEYCODE | axis NAME VALUE | touch NAME X Y | drag X Y | release | wait SECONDS | quit";

        readonly Scene scene;
        int logShown;
        GameObject touched;
        Bounds touchedBounds;
        bool dragged;

        public Player(Scene scene) { this.scene = scene; }

        /// <summary>Runs one typed command; returns what it answered (empty when it was done).</summary>
        public string Run(string line)
        {
            string[] p = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) return "";
            try
            {
                switch (p[0])
                {
                    case "click": return Click(p[1]);
                    case "slide": return Slide(p[1], Number(p[2]));
                    case "check": return Check(p[1], p[2] == "on");
                    case "key": return Key((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true));
                    case "axis": Engine.SetAxis(p[1], Number(p[2])); Engine.Frame(); return "";
                    case "touch": return Touch(p[1], Number(p[2]), Number(p[3]));
                    case "drag": return Drag(Number(p[1]), Number(p[2]));
                    case "release": return Release();
                    case "wait": Engine.Run(Number(p[1])); return "";
                    default: return "Unknown command. Commands: " + Commands;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                return "Bad command. Commands: " + Commands;
            }
        }

        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>A visible object of that name whose collider is enabled, as NGUI's raycast finds it.</summary>
        static GameObject Find(string name)
        {
            foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
                if (c.gameObject.name == name && c.enabled)
                    return c.gameObject;
            return null;
        }

        static string NotFound(string name)
        {
            foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
                if (c.gameObject.name == name)
                    return name + " does not respond.";
            return "No visible control " + name + ".";
        }

        string Click(string name)
        {
            GameObject go = Find(name);
            if (go == null) return NotFound(name);
            UICamera.currentTouchID = -1;
            go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            Engine.Frame();
            return "";
        }

        string Slide(string name, float value)
        {
            GameObject go = Find(name);
            UISlider slider = go != null ? go.GetComponent<UISlider>() : null;
            if (slider == null) return NotFound(name);
            slider.sliderValue = value;
            Engine.Frame();
            return "";
        }

        string Check(string name, bool on)
        {
            GameObject go = Find(name);
            UICheckbox box = go != null ? go.GetComponent<UICheckbox>() : null;
            if (box == null) return NotFound(name);
            if (box.isChecked != on)
                go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            Engine.Frame();
            return "";
        }

        static string Key(KeyCode key)
        {
            Engine.SetKey(key, true);
            Engine.Frame();
            Engine.SetKey(key, false);
            Engine.Frame();
            return "";
        }

        /// <summary>A point of the touched widget: X and Y run from -1 to 1 across it.</summary>
        void SetTouch(float x, float y)
        {
            Vector3 point = touchedBounds.center + new Vector3(x * touchedBounds.extents.x, y * touchedBounds.extents.y, 0);
            UICamera.currentCamera = scene.UICameraCam;
            UICamera.currentTouch.pos = scene.UICameraCam.WorldToScreenPoint(point);
            RaycastHit hit = new RaycastHit();
            hit.point = point;
            UICamera.lastHit = hit;
        }

        string Touch(string name, float x, float y)
        {
            GameObject go = Find(name);
            if (go == null) return NotFound(name);
            touched = go;
            touchedBounds = NGUIMath.CalculateAbsoluteWidgetBounds(go.transform);
            dragged = false;
            UICamera.currentTouchID = 0;
            UICamera.currentTouch = new UICamera.MouseOrTouch();
            SetTouch(x, y);
            go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            Engine.Frame();
            return "";
        }

        string Drag(float x, float y)
        {
            if (touched == null) return "Nothing is touched.";
            Vector2 before = UICamera.currentTouch.pos;
            SetTouch(x, y);
            dragged = true;
            touched.SendMessage("OnDrag", UICamera.currentTouch.pos - before, SendMessageOptions.DontRequireReceiver);
            Engine.Frame();
            return "";
        }

        string Release()
        {
            if (touched == null) return "Nothing is touched.";
            GameObject go = touched;
            touched = null;
            go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            if (!dragged && UICamera.currentTouch.clickNotification != UICamera.ClickNotification.None)
                go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            Engine.Frame();
            return "";
        }

        #region Screen
        /// <summary>The visible menus with their labels, buttons and controls, the view in flight and new log lines.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            foreach (Transform panel in scene.UIRootObject.transform)
            {
                if (!panel.gameObject.activeInHierarchy || panel.GetComponent<UIPanel>() == null) continue;
                sb.Append("--- ").Append(panel.name).Append(" ---\n");
                Widgets(panel, sb, "");
                if (panel.name == "InGame") View(sb);
            }
            for (; logShown < Engine.Log.Count; logShown++)
                sb.Append("log: ").Append(Engine.Log[logShown]).Append('\n');
            return sb.ToString();
        }

        static void Widgets(Transform t, StringBuilder sb, string indent)
        {
            foreach (Transform child in t)
            {
                GameObject go = child.gameObject;
                if (!go.activeInHierarchy) continue;
                var label = go.GetComponent<UILabel>();
                bool shown = label != null && label.enabled && label.color.a > 0.01f;
                string text = shown ? label.text.Replace("\n", " / ") : "";
                Color c = shown ? label.color : Color.white;
                if (text.Length > 0 && new Color(c.r, c.g, c.b) != Color.white)   // a coloured label shows its colour; a fading one does not
                    text += string.Format(" (#{0:X2}{1:X2}{2:X2})", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255));
                var box = go.GetComponent<UICheckbox>();
                var slider = go.GetComponent<UISlider>();
                var sprite = go.GetComponent<UISprite>();
                var collider = go.GetComponent<Collider>();
                if (box != null)
                    sb.Append(indent).Append('[').Append(box.isChecked ? 'x' : ' ').Append("] ").Append(go.name).Append(": ").Append(text).Append('\n');
                else if (slider != null)
                    sb.Append(indent).Append(go.name).Append(" = ").Append(slider.sliderValue.ToString("0.00", CultureInfo.InvariantCulture)).Append(": ").Append(text).Append('\n');
                else if (collider != null)
                {
                    // A button answers while its collider and its message are enabled.
                    var msg = go.GetComponent<UIButtonMessage>();
                    bool on = collider.enabled && (msg == null || msg.enabled);
                    sb.Append(indent).Append(on ? "[" : "(").Append(go.name).Append(on ? "]" : ")").Append(text.Length > 0 ? " " + text : "").Append('\n');
                }
                else if (text.Length > 0)
                    sb.Append(indent).Append(go.name).Append(": ").Append(text).Append('\n');
                else if (sprite != null)
                {
                    sb.Append(indent).Append('<').Append(go.name).Append(' ').Append(sprite.spriteName);
                    Vector3 p = child.localPosition;
                    float angle = child.localEulerAngles.z;
                    if (indent.Length == 0)
                        sb.Append(string.Format(CultureInfo.InvariantCulture, " at ({0:F0}, {1:F0}) turned {2:F0}°", p.x, p.y, angle > 180 ? angle - 360 : angle));
                    sb.Append(">\n");
                }
                Widgets(child, sb, indent + "  ");
            }
        }

        static void View(StringBuilder sb)
        {
            var aircraft = UnityEngine.Object.FindObjectOfType<AircraftController>();
            if (aircraft == null) return;
            Transform t = aircraft.transform;
            Vector3 e = t.eulerAngles;
            var landing = UnityEngine.Object.FindObjectOfType<LandingArea>();
            sb.Append(string.Format(CultureInfo.InvariantCulture,
                "View: aircraft at ({0:F0}, {1:F0}, {2:F0}), heading {3:F0}°, pitch {4:F0}°, bank {5:F0}°, {6:F0} km/h{7}{8}\n",
                t.position.x, t.position.y, t.position.z, e.y, Signed(e.x), Signed(e.z), aircraft.ForwardSpeed * 3.6f,
                aircraft.Crashed != null ? ", wrecked" : "",
                landing != null && landing.GetComponentInChildren<MeshRenderer>().enabled ? ", landing area marked" : ""));
        }

        static float Signed(float angle) { return angle > 180 ? angle - 360 : angle; }
        #endregion
    }
}
