// Stand-in for Unity's Time (UnityEngine): frames of EngineLoop.FrameTime; timeScale scales deltaTime, not unscaledDeltaTime.
namespace UnityEngine
{
	public static class Time
	{
		internal static bool inFixedStep;
		static float frameDelta, unscaledDelta;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; internal set; }
		// Inside FixedUpdate deltaTime is the fixed step, as in Unity.
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		public static float smoothDeltaTime { get { return frameDelta; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }

		internal static void Advance(float frameTime)
		{
			frameCount++;
			unscaledDelta = frameTime;
			frameDelta = frameTime * timeScale;
			unscaledTime += frameTime;
			time += frameDelta;
		}
	}
}
