// Builds "Prolog": PrologControl fades its intro images in and out, then starts the first tutorial battle.
using UnityEngine;

namespace Host
{
	public static class PrologBuilder
	{
		public static void Build()
		{
			GameObject root = new GameObject("Prolog");
			root.SetActive(false);
			PrologControl prolog = root.AddComponent<PrologControl>();
			prolog.imgs = new GameObject[3];
			for (int i = 0; i < prolog.imgs.Length; i++)
			{
				prolog.imgs[i] = new GameObject("img" + (i + 1));
				prolog.imgs[i].transform.SetParent(root.transform);
				prolog.imgs[i].AddComponent<CanvasGroup>();
			}
			root.SetActive(true);
		}
	}
}
