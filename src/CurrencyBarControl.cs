using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu's currency bar (MenuControl.pnlCurrency): marbles, cocoa, stamina and PvP stamina, each
/// stamina with the time to its next point. Asking PlayerData for those times is what lets stamina
/// regenerate between server refreshes.
/// </summary>
public class CurrencyBarControl : MonoBehaviour {
	/// <summary>
	/// When PlayerData last added regenerated stamina (and PvP stamina), so it adds it once a frame.
	/// </summary>
	public static float timeRefresh;
	public static float timeRefreshPvP;

	/// <summary>
	/// Raised whenever the numbers changed outside a server refresh; every bar redraws when its own
	/// copy differs.
	/// </summary>
	static int ver;

	public Text txtGold;
	public Text txtDiamond;
	public Text txtStamina;
	public Text txtStaminaTime;
	public Text txtStaminaPvp;
	public Text txtStaminaPvpTime;

	int currVer = -1;
	int gold, diamond, stamina, staminaMax, staminaPvp, staminaPvpMax;

	public static void AddVer(){
		ver++;
	}

	void OnEnable(){
		currVer = -1;
		Update();
	}

	void Update(){
		PlayerData player = PlayerData.GetCurrent();

		int cooldown = Mathf.FloorToInt(player.GetStaminaCooldown());
		int cooldownPvp = Mathf.FloorToInt(player.GetStaminaPvpCooldown());

		if(currVer != ver || gold != player.gold || diamond != player.diamond || stamina != player.stamina || staminaMax != player.staminaMax
			|| staminaPvp != player.staminaPvp || staminaPvpMax != player.staminaPvpMax){
			currVer = ver;
			gold = player.gold;
			diamond = player.diamond;
			stamina = player.stamina;
			staminaMax = player.staminaMax;
			staminaPvp = player.staminaPvp;
			staminaPvpMax = player.staminaPvpMax;

			txtGold.text = string.Format("{0:#,0}", gold);
			txtDiamond.text = string.Format("{0:#,0}", diamond);
			txtStamina.text = stamina + "/" + staminaMax;
			txtStaminaPvp.text = staminaPvp + "/" + staminaPvpMax;
		}

		// A full stamina shows no countdown; otherwise minutes and seconds, e.g. 125 gives "02:05".
		txtStaminaTime.text = cooldown > 0 ? string.Format("{0:00}:{1:00}", cooldown / 60, cooldown % 60) : string.Empty;
		txtStaminaPvpTime.text = cooldownPvp > 0 ? string.Format("{0:00}:{1:00}", cooldownPvp / 60, cooldownPvp % 60) : string.Empty;
	}
}
