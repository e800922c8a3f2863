using UnityEngine;

/// <summary>
/// An obstacle of the runner mini-game (MiniGameController.obstacle, pooled): moves left with the ground,
/// goes back to the pool once past the left edge and ends the game when it meets the player on the ground.
/// </summary>
public class MiniGameObstacle : MonoBehaviour {

	void Update () {
		MiniGameController game = MiniGameController._current;
		if (game == null || !game.isPlaying) {
			return;
		}
		RectTransform rt = GetComponent<RectTransform>();
		// The ground's pace: 480 units per second times speed.
		rt.anchoredPosition += new Vector2(-480 * game.speed, 0) * Time.deltaTime;
		if (rt.anchoredPosition.x < -rt.rect.width) {
			gameObject.SetActive(false);
			return;
		}
		// Side by side with the player while the player is not above the obstacle's height.
		RectTransform player = game.Player.GetComponent<RectTransform>();
		if (Mathf.Abs(rt.anchoredPosition.x - player.anchoredPosition.x) < (rt.rect.width + player.rect.width) / 2
			&& player.anchoredPosition.y - game.playerPos.y < rt.rect.height) {
			game.GameOver();
		}
	}
}
