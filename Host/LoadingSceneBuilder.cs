// Builds "loadingScene": AssetCheck downloads the asset bundles, its error panel starts hidden; beside it, where
// the player waits, the slide show and the runner mini-game.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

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
			// Its message and retry button (the scene's own words: the wording is in the bundles not yet downloaded).
			Rect(check.pnlError, "txtError", 0, 0, 600, 100).AddComponent<Text>().text = "Download failed. Please check your connection.";
			GameObject retry = Rect(check.pnlError, "btnRetry", 0, -100, 200, 80);
			retry.AddComponent<Button>().onClick.AddListener(check.ReloadScene);
			Rect(retry, "Text", 0, 0, 200, 80).AddComponent<Text>().text = "RETRY";

			// The slide show's two image slots.
			SlideShowControl slides = Rect(root, "pnlSlideShow", 0, 0, 1280, 720).AddComponent<SlideShowControl>();
			slides.imageParent = Rect(slides.gameObject, "imageParent", 0, 0, 1280, 720);
			Rect(slides.imageParent, "image0", 0, 0, 1280, 720).AddComponent<Image>();
			Rect(slides.imageParent, "image1", 0, 0, 1280, 720).AddComponent<Image>();

			// The mini-game: a 1280-wide play area whose height is the jump's, two ground tiles, the runner and
			// its obstacle (pooled by the controller), three obstacle sprites and the jump button.
			MiniGameController game = Rect(root, "pnlMiniGame", 0, 0, 1280, 300).AddComponent<MiniGameController>();
			game.baseObject = game.gameObject;
			game.mainBG = Rect(game.gameObject, "mainBG", 0, 0, 1280, 300);
			game.movGround1 = Rect(game.mainBG, "movGround1", 0, -100, 1280, 100);
			game.movGround2 = Rect(game.mainBG, "movGround2", 1280, -100, 1280, 100);
			game.Player = Rect(game.mainBG, "Player", 200, 0, 100, 100);
			game.Player.AddComponent<Animator>();
			game.obstacle = Rect(root, "obstacle", 0, 0, 60, 60);
			game.obstacle.SetActive(false);
			game.obstacle.AddComponent<Image>();
			game.obstacle.AddComponent<MiniGameObstacle>();
			game.batus = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };
			game.fallEffect = Rect(game.Player, "fallEffect", 0, 0, 100, 100);
			game.tutHand = Rect(game.gameObject, "tutHand", 0, 0, 100, 100);
			game.mgScoreText = Rect(game.gameObject, "mgScoreText", 0, 0, 200, 50).AddComponent<Text>();
			Text over = Rect(game.gameObject, "txtGameOver", 0, 0, 400, 100).AddComponent<Text>();
			over.text = "GAME OVER";
			game.txtGameOver = over.gameObject;
			game.jumpBtn = Rect(game.gameObject, "jumpBtn", 0, 0, 1280, 300);
			game.jumpBtn.AddComponent<Button>().onClick.AddListener(game.PlayerJump);
			root.SetActive(true);
		}

		static GameObject Rect(GameObject parent, string name, float x, float y, float width, float height)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent.transform);
			RectTransform rt = go.GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(x, y);
			rt.sizeDelta = new Vector2(width, height);
			return go;
		}
	}
}
