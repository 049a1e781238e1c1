// Stand-in for Unity's Time: the frame's time from the real clock, as the engine runs frames.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return Engine.time; } }

        public static float deltaTime { get { return Engine.deltaTime; } }

        public static float fixedDeltaTime { get; set; } = 0.02f;
    }
}
