// Stand-in for Unity's Input: keys the host presses (Host.PressKey) are down for one frame;
// there is no mouse wheel.
namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319 }

    public static class Input
    {
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }

        public static float GetAxis(string axisName) { return 0f; }
    }
}
