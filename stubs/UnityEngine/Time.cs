// Stand-in for UnityEngine.Time (the Unity engine cannot be had here): the game clock that EngineHost advances one
// frame at a time; one FixedUpdate per frame, so the fixed step is the frame's step.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float fixedDeltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
