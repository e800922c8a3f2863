// Builds "loading": LoadingScreen shows a loading picture and loads LoadingScreen.levelName, which the caller set.
using UnityEngine;

namespace Host
{
	public static class LoadingBuilder
	{
		public static void Build()
		{
			GameObject root = new GameObject("loading");
			root.SetActive(false);
			root.AddComponent<LoadingScreen>();
			root.SetActive(true);
		}
	}
}
