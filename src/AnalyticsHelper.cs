/*
 * Each public method is a thin wrapper that passes a fixed event name and its arguments to Log.
 * Callers across the game can then record gameplay, menu, login, purchase and ad events without
 * knowing how they are reported. Changing the reporting means changing Log alone.
 */
using UnityEngine;

/// <summary>
/// Reports the game's analytics events. No analytics service is linked, so each event is written
/// to the log as one line.
/// </summary>
public static class AnalyticsHelper {

	/// <summary>
	/// The event name follows the "Analytics " prefix, and the arguments come after one space,
	/// separated by spaces. With no arguments nothing is appended. For example,
	/// LevelComplete("1-3", 2) logs "Analytics LevelComplete 1-3 2".
	/// </summary>
	static void Log (string evt, params object[] args) {
		Debug.Log ("Analytics " + evt + (args.Length > 0 ? " " + string.Join (" ", args) : string.Empty));
	}

	public static void LevelStart (string level) { Log ("LevelStart", level); }
	public static void LevelComplete (string level, int star) { Log ("LevelComplete", level, star); }
	public static void TutorialComplete (int step) { Log ("TutorialComplete", step); }
	public static void DungeonComplete () { Log ("DungeonComplete"); }
	public static void PvPComplete () { Log ("PvPComplete"); }
	public static void MenuAccess (string menu) { Log ("MenuAccess", menu); }
	public static void ChooseLanguage (string langCode) { Log ("ChooseLanguage", langCode); }
	public static void Login8e () { Log ("Login8e"); }
	public static void LoginMMOG () { Log ("LoginMMOG"); }
	public static void RefreshHeroShop () { Log ("RefreshHeroShop"); }
	public static void RefreshItemShop () { Log ("RefreshItemShop"); }
	/// <summary>
	/// The price stays a string and is logged exactly as given, beside its currency code.
	/// </summary>
	public static void BuyPackage (string isoCurrency, string price, string productId) { Log ("BuyPackage", isoCurrency, price, productId); }
	public static void BuyCoco (string isoCurrency, string price, string productId) { Log ("BuyCoco", isoCurrency, price, productId); }
	public static void BuyKokoPack (string itemId) { Log ("BuyKokoPack", itemId); }
	public static void buyItem (string code) { Log ("buyItem", code); }
	public static void buyMarble (string code) { Log ("buyMarble", code); }
	public static void buyEnergy (string code) { Log ("buyEnergy", code); }
	public static void buyHeroSlot () { Log ("buyHeroSlot"); }
	public static void buyItemSlot () { Log ("buyItemSlot"); }
	public static void AdsMarble () { Log ("AdsMarble"); }
	public static void AdsCocoa () { Log ("AdsCocoa"); }
	public static void AdsEnergy () { Log ("AdsEnergy"); }
	public static void CrossPromoClick (string url) { Log ("CrossPromoClick", url); }
}
