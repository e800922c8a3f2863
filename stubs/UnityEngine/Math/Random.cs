// Stand-in for Unity's random number source (UnityEngine.Random).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		public static int seed {
			set { rng = new System.Random(value); }
		}

		// [0, 1], both ends included.
		public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

		// Max excluded; min when max <= min.
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

		// Both ends included.
		public static float Range(float min, float max) => min + (max - min) * value;
	}
}
