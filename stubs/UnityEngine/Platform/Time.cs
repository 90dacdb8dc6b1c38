// Stand-in for the Unity engine's Time, driven by EngineHost's fixed frame step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_FixedTime, s_LevelLoadTime;
        internal static float s_DeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = s_LevelLoadTime = 0;
            s_DeltaTime = 0f;
            s_FrameCount = 0;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
        }

        /// <summary>Starts a frame that lasts frameTime seconds of real time.</summary>
        internal static void Advance(float frameTime)
        {
            s_FrameCount++;
            s_Unscaled += frameTime;
            s_DeltaTime = frameTime * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        /// <summary>The game time at the start of the frame, in seconds.</summary>
        public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }

        /// <summary>The seconds the frame took (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }

        public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; } }
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
    }
}
