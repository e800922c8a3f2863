// Builds "Splash": SplashScreenControl signs in or registers, loads the player's data and goes on to the prologue or the main menu.
using UnityEngine;

namespace Host
{
	public static class SplashBuilder
	{
		public static void Build()
		{
			GameObject root = new GameObject("Splash");
			root.SetActive(false);
			root.AddComponent<SplashScreenControl>();
			// The ad manager keeps itself across scenes (DontDestroyOnLoad); a return to the title makes no second one.
			if (AdManager._current == null) new GameObject("AdManager").AddComponent<AdManager>();
			root.SetActive(true);
		}
	}
}
