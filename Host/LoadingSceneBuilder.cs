// Builds "loadingScene": AssetCheck downloads the asset bundles, its error panel starts hidden.
using UnityEngine;

namespace Host
{
	public static class LoadingSceneBuilder
	{
		public static void Build()
		{
			GameObject root = new GameObject("AssetCheck");
			root.SetActive(false);
			AssetCheck check = root.AddComponent<AssetCheck>();
			check.pnlError = new GameObject("pnlError");
			check.pnlError.transform.SetParent(root.transform);
			check.pnlError.SetActive(false);
			root.SetActive(true);
		}
	}
}
