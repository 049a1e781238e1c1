// Stand-in for AR Foundation's ARSubsystemManager: no AR device here; availability comes from
// the DEVICE_AR setting (unsupported, needs-install, installing or ready; default ready).
using System;
using System.Collections;

namespace UnityEngine.XR.ARFoundation
{
    public static class ARSubsystemManager
    {
        private static bool subsystemsCreated;

        public static ARSystemState systemState { get; private set; }

        public static void CreateSubsystems()
        {
            subsystemsCreated = true;
        }

        /// <summary>Checking takes a frame; without subsystems the device counts as unsupported.</summary>
        public static IEnumerator CheckAvailability()
        {
            systemState = ARSystemState.CheckingAvailability;
            yield return null;
            systemState = subsystemsCreated ? DeviceAvailability() : ARSystemState.Unsupported;
        }

        public static void Install()
        {
            systemState = ARSystemState.Installing;
        }

        /// <summary>Host side: back to the state at start-up (for tests).</summary>
        public static void Reset()
        {
            subsystemsCreated = false;
            systemState = ARSystemState.None;
        }

        private static ARSystemState DeviceAvailability()
        {
            switch (Environment.GetEnvironmentVariable("DEVICE_AR"))
            {
                case "unsupported": return ARSystemState.Unsupported;
                case "needs-install": return ARSystemState.NeedsInstall;
                case "installing": return ARSystemState.Installing;
                default: return ARSystemState.Ready;
            }
        }
    }
}
