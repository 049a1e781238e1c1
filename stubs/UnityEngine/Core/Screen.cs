// Stand-in for Unity's Screen: the size comes from the DEVICE_SCREEN setting ("1920x1080").
namespace UnityEngine
{
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        static int Dimension(int index)
        {
            string[] parts = Application.Setting("DEVICE_SCREEN", "1920x1080").Split('x');
            int v;
            return parts.Length == 2 && int.TryParse(parts[index], out v) ? v : (index == 0 ? 1920 : 1080);
        }

        public static int width { get { return Dimension(0); } }

        public static int height { get { return Dimension(1); } }

        /// <summary>
        /// Setting this only stores the value; nothing keeps the device awake.
        /// </summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
