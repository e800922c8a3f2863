/*
 * Checks that launching downloads every bundle present in the test's AssetBundles folder and goes
 * on to the Splash scene. With the server stopped, the error panel opens and no bundle is kept.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DownloadTests
	{
		[Fact]
		public void LaunchDownloadsEveryListedBundleAndGoesToSplash()
		{
			using (GameRun game = new GameRun())
			{
				game.Launch();
				string[] listed = Directory.GetDirectories(Path.Combine(System.AppContext.BaseDirectory, "AssetBundles")).Select(Path.GetFileName).ToArray();
				Assert.NotEmpty(listed);
				// The names are sorted on both sides, so only the set of bundles matters.
				Assert.Equal(listed.OrderBy(n => n), BundlesReferences.Bundles.Keys.OrderBy(n => n));
				Assert.Contains("scene: Splash", game.Log);
				Assert.NotNull(BundleList.GetBundles("xml"));
			}
		}

		[Fact]
		public void WithThePatchServerDownTheErrorPanelOpensAndNoSceneFollows()
		{
			using (GameRun game = new GameRun())
			{
				// The server is stopped before launch, so the bundle check cannot reach it.
				game.Server.Stop();
				game.Launch();
				Assert.Equal("loadingScene", game.Scene);
				Assert.True(Object.FindObjectOfType<AssetCheck>().pnlError.activeSelf);
				Assert.Empty(BundlesReferences.Bundles);
			}
		}
	}
}
