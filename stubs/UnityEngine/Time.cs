// Stand-in for the Unity engine.
namespace UnityEngine
{
    public static class Time
    {
        // Each frame advances the clock by a fixed step.
        internal const float FrameStep = 1f / 30f;

        private static float sm_time;
        private static float sm_deltaTime;
        private static float sm_realtime;
        private static int sm_frameCount;
        private static float sm_timeScale = 1f;
        private static float sm_fixedTime;
        internal static bool sm_inFixedStep;

        public static float time
        {
            get { return sm_time; }
        }

        public static float deltaTime
        {
            get { return sm_inFixedStep ? fixedDeltaTime : sm_deltaTime; }
        }

        public static float fixedDeltaTime { get; set; } = FrameStep;

        public static float realtimeSinceStartup
        {
            get { return sm_realtime; }
        }

        internal static int frameCount
        {
            get { return sm_frameCount; }
        }

        public static float timeScale
        {
            get { return sm_timeScale; }
            set { sm_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            sm_frameCount++;
            sm_deltaTime = FrameStep * sm_timeScale;
            sm_time += sm_deltaTime;
            sm_realtime += FrameStep;
        }

        // Whether another fixed step fits in the time run so far; each one taken moves the fixed clock on.
        internal static bool TakeFixedStep()
        {
            if (fixedDeltaTime <= 0f || sm_fixedTime + fixedDeltaTime > sm_time + 1E-05f)
            {
                return false;
            }
            sm_fixedTime += fixedDeltaTime;
            return true;
        }
    }
}
