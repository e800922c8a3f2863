// The scene files that are not here: each scene the code loads gets a builder that makes its objects.
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public static void Register()
		{
			EngineHost.RegisterScene("loadingScene", LoadingSceneBuilder.Build);
			EngineHost.RegisterScene("Splash", SplashBuilder.Build);
			EngineHost.RegisterScene("Prolog", PrologBuilder.Build);
			EngineHost.RegisterScene("loading", LoadingBuilder.Build);
			EngineHost.RegisterScene("MainMenu", MainMenuBuilder.Build);
			EngineHost.RegisterScene("battle", BattleBuilder.Build);
		}
	}
}
