// Stand-in for UnityEngine.Time (Unity engine): the clock advanced by EngineLoop.RunFrame. Its
// "real" time (realtimeSinceStartup, unscaled*) is the sum of the frame times the host passes.
namespace UnityEngine
{
	public static class Time
	{
		private static float s_TimeScale = 1f;

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float dt)
		{
			if (dt < 0f) dt = 0f;
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			deltaTime = System.Math.Min(dt, maximumDeltaTime) * s_TimeScale;
			time += deltaTime;
		}

		internal static void ResetStandIn()
		{
			s_TimeScale = 1f;
			deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}
}
