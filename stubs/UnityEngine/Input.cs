// Stand-in for the Unity engine (keyboard, mouse and typed text): plain code written for this
// project so the game's scripts run without Unity. The host hands in each frame's input with Feed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None, Return, Escape, X, RightAlt, LeftAlt }

    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), last = new HashSet<string>(), next;
        static float mouseX, mouseY, nextX, nextY;
        static string nextText;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Host only: what is held during the next frame (key names such as "escape", "rightalt",
        /// "mouse0"), the Mouse X/Y axes and the text typed.
        /// </summary>
        public static void Feed(IEnumerable<string> keys, float axisX, float axisY, string text)
        {
            next = new HashSet<string>(keys.Select(Normal));
            nextX = axisX;
            nextY = axisY;
            nextText = text;
        }

        internal static void Advance()
        {
            last = held;
            held = next ?? new HashSet<string>();
            mouseX = nextX;
            mouseY = nextY;
            mousePosition += new Vector3(mouseX, mouseY);
            if (nextText != null)
                foreach (UI.InputField field in Object.FindObjectsOfType<UI.InputField>()) field.Type(nextText);
            next = null;
            nextX = nextY = 0;
            nextText = null;
        }

        static string Normal(string name) => name.Replace(" ", "").ToLowerInvariant();
        public static bool GetKey(KeyCode key) => held.Contains(Normal(key.ToString()));
        public static bool GetKeyDown(string name) => held.Contains(Normal(name)) && !last.Contains(Normal(name));
        public static bool GetMouseButton(int button) => held.Contains("mouse" + button);
        public static bool GetMouseButtonDown(int button) => held.Contains("mouse" + button) && !last.Contains("mouse" + button);
        public static bool GetMouseButtonUp(int button) => !held.Contains("mouse" + button) && last.Contains("mouse" + button);
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouseX : axisName == "Mouse Y" ? mouseY : 0;
    }
}
