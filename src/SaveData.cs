using UnityEngine;

/// <summary>
/// The player's local save: the account id, settings and a few flags. SaveLoad writes it with
/// BinaryFormatter, so the class name and field names are the file format; add fields at the end.
/// </summary>
[System.Serializable]
public class SaveData {

	public static SaveData _current;

	// Server account id; empty until registered.
	public string userid = string.Empty;
	// 0 English, 1 Bahasa, 2 Thai (shows English), 3 Vietnamese.
	public int lang = 0;
	public float bgmVol = 1f;
	public float sfxVol = 1f;
	// Quality level: 0 low, 1 high.
	public int graphics = 1;
	// Selected team: 0-2 adventure, 3 dungeon, 4 PvP.
	public int currTeam = 0;
	public bool isDoubleSpeed = false;
	public bool isAutoSkill = false;
	public bool isAdventureSelectPlanet = false;
	public bool isFirstTutorialDone = false;
	// News banners not to show again: "imgUrl||||yyyy/MM/dd;" entries.
	public string urlDontShow;

	public static SaveData GetCurrent () {
		if (_current == null) {
			_current = new SaveData ();
		}
		return _current;
	}
}
