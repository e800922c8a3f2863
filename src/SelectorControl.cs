/*
 * Shows a selector panel: it fetches a list of choices from the server, builds one card per choice
 * and sends the player's pick back. Enabling the object calls GetSelector with the static tipe,
 * which posts the selector type to getselector.php. The reply's data array fills codes, and
 * RefreshList rebuilds the cards from the first two children of container, which serve as
 * templates. A tipe of 3 builds item cards from "code;count" strings, and any other tipe builds
 * hero cards from character codes. Each card's button calls ConfirmSelector with its index, which
 * posts the pick to pickselector.php; PickSelectorSuccess then shows the reward or an error.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class SelectorControl : MonoBehaviour {
	/// <summary>
	/// Choice strings from the last getselector reply, in server order; a card's index into this
	/// list is the picknum sent back.
	/// </summary>
	public List<string> codes;

	public GameObject container;

	public Text txtTitle;
	public Image imgTitle;

	/// <summary>
	/// Set by other code before the panel opens; it is sent with the pick, and on success the
	/// matching mail is removed.
	/// </summary>
	public static string mailid;

	/// <summary>
	/// Holds the code string of the pending pick so PickSelectorSuccess can show what was chosen.
	/// </summary>
	string selectedCode = string.Empty;

	/// <summary>
	/// Static so it can be set before the object is enabled; OnEnable, RefreshList and
	/// ConfirmSelector all read it.
	/// </summary>
	public static int tipe = 0;

	int getSelectorType;

	/// <summary>
	/// Records which card layout RefreshList built, so PickSelectorSuccess knows which reward popup
	/// or error text to show.
	/// </summary>
	bool isHero;

	void Start(){
	
	}

	void Update(){
	
	}

	/// <summary>
	/// Each enable fetches a fresh list, so reopening the panel after tipe changes shows the new
	/// selector.
	/// </summary>
	void OnEnable(){
		GetSelector (tipe);
	}

	public void GetSelector(int type){
		getSelectorType = type;
		SendGetSelector ();
	}

	void SendGetSelector(){

		// This method is handed to SetErrorCallback before each request, so the callback matches
		// the request now in flight.
		MenuControl._current.SetErrorCallback (SendGetSelector);

		MenuControl._current.ShowLoading ();

		WWWForm form = new WWWForm ();
		form.AddField ("selectortype", getSelectorType);
		MenuControl._current.SendAPI (ServerConnection.hosturl + "/player/selector/getselector.php", form, GetSelectorSuccess, MenuControl._current.ShowError);
	}

	/// <summary>
	/// Any earlier list is replaced; each element of the data array becomes one code string.
	/// </summary>
	void GetSelectorSuccess(string result){
		Debug.Log (result);
		JSONNode currentUserInfo = JSON.Parse (result);

		codes = new List<string> ();
		foreach (JSONNode data in currentUserInfo["data"].AsArray) {
			codes.Add (data.Value);
		}

		RefreshList ();

	}

	/// <summary>
	/// Sets the title icon and name from the gachaList entry at index tipe, then rebuilds every
	/// card.
	/// </summary>
	void RefreshList(){

		imgTitle.sprite = MenuControl._current.itemIcons [MenuControl._current.gachaList.details.details [tipe].iconSelector];
		txtTitle.text = WordingControl.GetLocalizedString (MenuControl._current.gachaList.details.details [tipe].nameslc);

		// Counting down to index 2 removes the earlier cards and keeps children 0 (hero template)
		// and 1 (item template).
		for (int i = container.transform.childCount - 1; i > 1; i--) {
			Destroy (container.transform.GetChild (i).gameObject);
		}

		if (tipe != 3) {
			isHero = true;
			GameObject template = container.transform.GetChild (0).gameObject;
			for (int i = 0; i < codes.Count; i++) {
				GameObject newCard = (GameObject)Instantiate (template);
				newCard.transform.SetParent (template.transform.parent);
				newCard.transform.localScale = Vector3.one;
				newCard.transform.localEulerAngles = Vector3.zero;
				// Cards sit 240 units apart from an offset of 40: with three codes the x positions
				// are 40, 280 and 520.
				newCard.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (40 + i * 240, 0, 0);

				newCard.transform.GetChild (0).gameObject.SetActive (true);

				newCard.GetComponent<Image> ().sprite = MenuControl._current.heroCardFront;
				newCard.transform.GetChild (0).gameObject.SetActive (true);

				CharacterData newChar = MenuControl._current.charTemplate.GetCharByCode (codes [i]);

				// Shows the first star-count of the three star objects: a 2-star hero shows stars
				// 0 and 1 and hides star 2.
				for (int i2 = 0; i2 < 3; i2++) {
					if (i2 < (int)newChar.star) {
						newCard.transform.GetChild (0).GetChild (1).GetChild (i2).gameObject.SetActive (true);
					} else {
						newCard.transform.GetChild (0).GetChild (1).GetChild (i2).gameObject.SetActive (false);
					}

				}

				// Unknown icon keys fall back to the "00" entry.
				if (MenuControl._current.charIcon.ContainsKey (newChar.icon)) {
					newCard.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [newChar.icon];			
				} else {
					newCard.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"];
				}

				newCard.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.rarityBGs [(int)newChar.rarity];

				newCard.transform.GetChild (0).GetChild (2).GetComponent<Image> ().sprite = MenuControl._current.typeIcons [(int)newChar.tipe];
				newCard.transform.GetChild (0).GetChild (3).GetComponent<Text> ().text = newChar.nama;
				newCard.transform.GetChild (0).GetChild (4).GetComponent<Text> ().text = WordingControl.GetLocalizedString (newChar.title);
				// Selector cards always show level 1, and the text and object below are cleared or
				// hidden.
				newCard.transform.GetChild (0).GetChild (5).GetComponent<Text> ().text = "lv " + 1;

				newCard.transform.GetChild (0).GetChild (6).GetComponent<Text> ().text = string.Empty;
				newCard.transform.GetChild (0).GetChild (7).gameObject.SetActive (false);

				newCard.SetActive (true);

				// Child 1 of each card holds the confirm button; its index ties the card back to
				// codes.
				SetConfirmListener(newCard.transform.GetChild(1).GetComponent<Button>(), i);
			}

		} else {
			isHero = false;
			GameObject template = container.transform.GetChild (1).gameObject;
			for (int i = 0; i < codes.Count; i++) {
				GameObject newCard = (GameObject)Instantiate (template);
				newCard.transform.SetParent (template.transform.parent);
				newCard.transform.localScale = Vector3.one;
				newCard.transform.localEulerAngles = Vector3.zero;
				newCard.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (40 + i * 240, 0, 0);
				newCard.SetActive (true);

				newCard.transform.GetChild (0).gameObject.SetActive (true);

				// Item codes have the form "code;count"; the part before the semicolon looks up
				// the item, and the part after it is shown as the amount.
				Item newItem = MenuControl._current.itemTemplate.GetItemByCode (codes[i].Split(';')[0]);
				// The item type is shifted by one, and a result of 5 wraps to 0; a type value of 4
				// ends as 0 and a value of 2 ends as 3.
				int type = (int)newItem.type + 1;
				if (type == 5) {
					type = 0;
				}

				newCard.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.itemTypes [type];
				if (MenuControl._current.itemIcons.ContainsKey (newItem.icon)) {
					newCard.transform.GetChild (0).GetChild (5).GetComponent<Image> ().sprite = MenuControl._current.itemIcons [newItem.icon];			
				} else {
					newCard.transform.GetChild (0).GetChild (5).GetComponent<Image> ().sprite = MenuControl._current.itemIcons ["00"];
				}

				newCard.transform.GetChild (0).GetChild (6).GetComponent<Image> ().sprite = MenuControl._current.itemRarityLabels [(int)newItem.rarity];
				newCard.transform.GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.itemRarityBGLarges [(int)newItem.rarity];

				// For "code;count", the label reads the item name, then " x", then the count.
				newCard.transform.GetChild (0).GetChild (4).GetComponent<Text> ().text = newItem.nama + " x" + codes[i].Split(';')[1];

				if (type == 0 || type == 5 || type == 6) {
					//common
					newCard.transform.GetChild (0).GetChild (7).gameObject.SetActive (false);
					newCard.transform.GetChild (0).GetChild (8).gameObject.SetActive (true);
					newCard.transform.GetChild (0).GetChild (8).GetComponent<Text> ().text = WordingControl.GetLocalizedString (newItem.desc);
				} else if (type == 3 && newItem.buffCode != string.Empty) {
					Buff newBuff = MenuControl._current.buffList.GetBUffByCode (newItem.buffCode);
					Debug.Log(newItem.buffCode);
					Debug.Log(newBuff.description);
					newCard.transform.GetChild (0).GetChild (7).gameObject.SetActive (false);
					newCard.transform.GetChild (0).GetChild (8).gameObject.SetActive (true);

					newCard.transform.GetChild (0).GetChild (8).GetComponent<Text> ().text = newBuff.description.Replace("%DUR%", newItem.buffDur).Replace("%CHANCE%", newItem.buffChance).Replace("%POINT%", newItem.buffPoint);
				} else {
					//equipment
					newCard.transform.GetChild (0).GetChild (7).gameObject.SetActive (true);
					newCard.transform.GetChild (0).GetChild (8).gameObject.SetActive (false);
					GameObject template2 = newCard.transform.GetChild (0).GetChild (7).GetChild (0).gameObject;


					// Counts the stat lines added so far and sets each line's row.
					int iPos = 0;
					if (newItem.STR > 0) {
						GameObject newStatLine = (GameObject)Instantiate (template2);
						newStatLine.gameObject.SetActive (true);
						newStatLine.transform.SetParent (newCard.transform.GetChild (0).GetChild (7));
						newStatLine.transform.localScale = Vector3.one;
						// Rows are 45 units apart going down: with STR and HP above zero, STR sits
						// at 0 and HP at -45.
						newStatLine.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (0, -45 * iPos, 0);

						newStatLine.transform.GetChild (0).GetComponent<Text> ().text = " +" + newItem.STR;
						newStatLine.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons[0];

						iPos += 1;
					}

					if (newItem.DEF > 0) {
						GameObject newStatLine = (GameObject)Instantiate (template2);
						newStatLine.gameObject.SetActive (true);
						newStatLine.transform.SetParent (newCard.transform.GetChild (0).GetChild (7));
						newStatLine.transform.localScale = Vector3.one;
						newStatLine.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (0, -45 * iPos, 0);

						newStatLine.transform.GetChild (0).GetComponent<Text> ().text = " +" + newItem.DEF;
						newStatLine.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons[1];

						iPos += 1;
					}

					if (newItem.HP > 0) {
						GameObject newStatLine = (GameObject)Instantiate (template2);
						newStatLine.gameObject.SetActive (true);
						newStatLine.transform.SetParent (newCard.transform.GetChild (0).GetChild (7));
						newStatLine.transform.localScale = Vector3.one;
						newStatLine.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (0, -45 * iPos, 0);

						newStatLine.transform.GetChild (0).GetComponent<Text> ().text = " +" + newItem.HP;
						newStatLine.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons[2];
						iPos += 1;
					}

					if (newItem.SPD > 0) {
						GameObject newStatLine = (GameObject)Instantiate (template2);
						newStatLine.gameObject.SetActive (true);
						newStatLine.transform.SetParent (newCard.transform.GetChild (0).GetChild (7));
						newStatLine.transform.localScale = Vector3.one;
						newStatLine.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (0, -45 * iPos, 0);

						newStatLine.transform.GetChild (0).GetComponent<Text> ().text = " +" + newItem.SPD;
						newStatLine.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons[3];
						iPos += 1;
					}

					// The stat block's height grows with the rows it holds: two rows give 90.
					newCard.transform.GetChild (0).GetChild (7).GetComponent<RectTransform> ().sizeDelta = new Vector2 (100, 45 * iPos);

				}
			
				SetConfirmListener(newCard.transform.GetChild(1).GetComponent<Button>(), i);
			}
		}

		// The width covers every card plus a margin: three codes give 240 * 3 + 80 = 800.
		container.GetComponent<RectTransform> ().sizeDelta = new Vector2 (240 * codes.Count + 80, 416);
		// Loading stays up for another 0.2 seconds after the cards are built, then it is
		// dismissed.
		LeanTween.delayedCall (0.2f, () => {
			MenuControl._current.DismissLoading ();
		});
	}

	/// <summary>
	/// Clearing first leaves the button calling only ConfirmSelector. Passing idx as a parameter
	/// gives each lambda its own index, rather than sharing the loop variable.
	/// </summary>
	void SetConfirmListener(Button btn, int idx){
		btn.onClick.RemoveAllListeners ();
		btn.onClick.AddListener (() => {
			ConfirmSelector(idx);
		});
	}

	/// <summary>
	/// These keep the pick's values so SendPickSelector can be re-sent without arguments.
	/// </summary>
	int pickSelectorType;
	int pickSelectorId;

	/// <summary>
	/// The static tipe is sent as the selector type, together with the card's index.
	/// </summary>
	public void ConfirmSelector(int idx){
		Debug.Log ("cpnfirm " + idx);
		PickSelector (tipe, idx);
	}

	public void PickSelector(int type, int id){
		pickSelectorType = type;
		pickSelectorId = id;
		SendPickSelector ();
	}

	void SendPickSelector(){
		MenuControl._current.SetErrorCallback (SendPickSelector);


		MenuControl._current.ShowLoading ();

		WWWForm form = new WWWForm ();
		form.AddField ("userid", SaveData._current.userid);
		form.AddField ("selectortype", pickSelectorType);
		form.AddField ("picknum", pickSelectorId);
		form.AddField ("mailid", mailid);
		form.AddField ("devicetype", PlayerData.GetDevice());
		form.AddField ("secret", PlayerData.GetCurrent ().secret);
		// Recorded before the request so the success handler can show the picked reward.
		selectedCode = codes[pickSelectorId];

		MenuControl._current.SendAPI (ServerConnection.hosturl + "/player/selector/pickselector.php", form, PickSelectorSuccess, MenuControl._current.ShowError);
	}

	void PickSelectorSuccess(string result){
		Debug.Log (result);
		JSONNode currentUserInfo = JSON.Parse (result);

		// The success path needs both a result of 1 and a version status of 1.
		int verStatus = PlayerData.GetCurrent ().ServerStatus (currentUserInfo ["appver"].ToString ());
		if (currentUserInfo ["result"].AsInt == 1 && verStatus == 1) {
			// Mail is removed only when the selector came from a mail, meaning mailid is neither
			// null nor empty.
			if (mailid != string.Empty && mailid != null) {
				MenuControl._current.pnlMail.GetComponent<MailControl>().RemoveMail(mailid);
			}
			if (isHero) {
				MenuControl._current.ShowOpenedGacha (selectedCode,true);
			} else {
				// The item branch dismisses loading itself, but the hero branch does not.
				Item getItem = MenuControl._current.itemTemplate.GetItemByCode (selectedCode.Split(';')[0]);
				MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController> ().ItemGetPopUp (getItem.code,0,false);
				MenuControl._current.OpenGetItem ();
				MenuControl._current.DismissLoading ();
			}

		} else {
			// Version status 131 shows the player's custom message; any other non-1 status shows
			// an empty message with that status as the code.
			if (verStatus != 1){
				if (verStatus == 131){
					MenuControl._current.ShowError (null, PlayerData.GetCurrent ().customMessage,verStatus);
				} else {
					MenuControl._current.ShowError (null, string.Empty, verStatus);
				}
				// Returning here leaves the panel active, unlike every other outcome.
				return;
			} else {
				// Error code 911 is passed on as the error code; other failures show a hero or
				// item message with code 0.
				if (currentUserInfo["errorcode"].AsInt == 911){
					MenuControl._current.ShowError(null, string.Empty, currentUserInfo["errorcode"].AsInt);
				} else if (isHero) {
					MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_MAIL_10"), 0);
				} else {
					MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_MAIL_12"), 0);
				}
			}
		}
		// After a success or a result error, the panel is hidden.
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Brings the mail panel back before hiding this one.
	/// </summary>
	public void CloseSelector(){
		MenuControl._current.pnlMail.SetActive (true);
		gameObject.SetActive (false);
	}
}
