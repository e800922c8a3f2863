using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The mailbox (MenuControl.pnlMail): lists the player's mails and claims their attachments. A
/// selector mail is not claimed here: it opens the selector panel, which claims it with the pick and
/// then removes it through RemoveMail.
/// </summary>
public class MailControl : MonoBehaviour {

	public class Mail {
		public string mailid;
		public string code;
		public int amount;
		public string title;

		public Mail(string mailid, string code, int amount, string title){
			this.mailid = mailid;
			this.code = code;
			this.amount = amount;
			this.title = title;
		}
	}

	public List<Mail> mails = new List<Mail>();

	/// <summary>
	/// Child 0 is the row template and stays hidden; one clone per mail follows it.
	/// </summary>
	public GameObject container;
	/// <summary>
	/// The selector panel (SelectorControl); its Back reopens this panel.
	/// </summary>
	public GameObject pnlSelector;

	Mail claimedMail;

	void OnEnable(){
		GetMail();
	}

	void GetMail(){
		MenuControl._current.SetErrorCallback(GetMail);
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		form.AddField("userid", SaveData.GetCurrent().userid);
		form.AddField("devicetype", PlayerData.GetDevice());
		form.AddField("secret", PlayerData.GetCurrent().secret);
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/mail/getmail.php", form, GetMailSuccess, MenuControl._current.ShowError);
	}

	void GetMailSuccess(string result){
		Debug.Log(result);
		JSONNode n = JSON.Parse(result);

		int status = PlayerData.GetCurrent().ServerStatus(n["appver"].ToString());
		if(n["result"].AsInt == 1 && status == 1){
			mails = new List<Mail>();
			foreach(JSONNode entry in n["data"].AsArray.Childs){
				mails.Add(new Mail(entry["mailid"].Value, entry["code"].Value, entry["amount"].AsInt, entry["title"].Value));
			}
			RefreshList();
			MenuControl._current.DismissLoading();
		}else{
			ShowServerError(n, status);
		}
	}

	/// <summary>
	/// Row children: 0 icon, 1 title, 2 amount, 3 claim button.
	/// </summary>
	void RefreshList(){
		for(int i = container.transform.childCount - 1; i > 0; i--){
			Destroy(container.transform.GetChild(i).gameObject);
		}

		GameObject template = container.transform.GetChild(0).gameObject;
		template.SetActive(false);

		for(int i = 0; i < mails.Count; i++){
			GameObject row = (GameObject)Instantiate(template);
			row.transform.SetParent(container.transform);
			row.transform.localScale = Vector3.one;
			row.transform.localEulerAngles = Vector3.zero;
			row.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -150 * i, 0);

			row.transform.GetChild(0).GetComponent<Image>().sprite = GetIcon(mails[i].code);
			row.transform.GetChild(1).GetComponent<Text>().text = mails[i].title;
			row.transform.GetChild(2).GetComponent<Text>().text = "x" + string.Format("{0:#,0}", mails[i].amount <= 0 ? 1 : mails[i].amount);
			SetClaimListener(row.transform.GetChild(3).GetComponent<Button>(), mails[i].mailid);
			row.SetActive(true);
		}

		container.GetComponent<RectTransform>().sizeDelta = new Vector2(container.GetComponent<RectTransform>().sizeDelta.x, 150 * mails.Count);
		PlayerData.GetCurrent().isMail = mails.Count > 0;
	}

	/// <summary>
	/// Reward words use the currency icons the get-item popup uses; an item code its own icon, and
	/// anything else (heroes, gachas, selectors) the "00" icon.
	/// </summary>
	Sprite GetIcon(string code){
		string icon = "00";
		if(code.Contains("KOKO") || code.Contains("COCO"))
			icon = "IC_UI_cocho";
		else if(code.Contains("GUNDU") || code.Contains("CASH") || code.Contains("MARBLE"))
			icon = "IC_UI_gundu";
		else if(code.Contains("ENERGY") || code.Contains("STAMINA"))
			icon = "IC_UI_energy";
		else if(code.Contains("FRIENDPT"))
			icon = "IC_UI_FP";
		else if(code.Contains("HEROSLOT"))
			icon = "expand_hero";
		else if(code.Contains("ITEMSLOT"))
			icon = "inventory_slot";
		else{
			Item item = MenuControl._current.itemTemplate.GetItemByCode(code);
			if(item != null)
				icon = item.icon;
		}
		if(!MenuControl._current.itemIcons.ContainsKey(icon))
			icon = "00";
		return MenuControl._current.itemIcons[icon];
	}

	void SetClaimListener(Button btn, string mailid){
		// Rows are cloned from the template, so a copied listener is removed first.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(() => {
			ClaimMail(mailid);
		});
	}

	/// <summary>
	/// A SELECTOR mail hands its id and its selector type (the amount) to the selector panel;
	/// every other mail is claimed from the server.
	/// </summary>
	public void ClaimMail(string mailid){
		MenuControl._current.PlayAudioClick(0);
		claimedMail = null;
		foreach(Mail mail in mails){
			if(mail.mailid == mailid)
				claimedMail = mail;
		}
		if(claimedMail == null)
			return;

		if(claimedMail.code.Contains("SELECTOR")){
			SelectorControl.mailid = claimedMail.mailid;
			SelectorControl.tipe = claimedMail.amount;
			pnlSelector.SetActive(true);
			gameObject.SetActive(false);
		}else{
			SendClaimMail();
		}
	}

	void SendClaimMail(){
		MenuControl._current.SetErrorCallback(SendClaimMail);
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		form.AddField("userid", SaveData.GetCurrent().userid);
		form.AddField("mailid", claimedMail.mailid);
		form.AddField("devicetype", PlayerData.GetDevice());
		form.AddField("secret", PlayerData.GetCurrent().secret);
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/mail/claimmail.php", form, ClaimMailSuccess, MenuControl._current.ShowError);
	}

	/// <summary>
	/// data{code, amount} is what the mail gave: a hero (a hero code, also what a hero draw gave) is
	/// shown by the draw reveal, which returns to this panel; anything else by the get-item popup.
	/// </summary>
	void ClaimMailSuccess(string result){
		Debug.Log(result);
		JSONNode n = JSON.Parse(result);

		int status = PlayerData.GetCurrent().ServerStatus(n["appver"].ToString());
		if(n["result"].AsInt == 1 && status == 1){
			RemoveMail(claimedMail.mailid);

			// The reveal refreshes the player data itself when it closes.
			string code = n["data"]["code"].Value;
			if(MenuControl._current.charTemplate.GetCharByCode(code) != null){
				MenuControl._current.ShowOpenedGacha(code, true);
			}else{
				MenuControl._current.RefreshPlayerData();
				MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp(code, n["data"]["amount"].AsInt, false);
				MenuControl._current.OpenGetItem();
			}
		}else{
			ShowServerError(n, status);
		}
	}

	/// <summary>
	/// Codes as on the other claims: 141 hero slots full, 151 item slots full (both offer the slot
	/// shop), 911 back to the title.
	/// </summary>
	void ShowServerError(JSONNode n, int status){
		if(status != 1){
			if(status == 131)
				MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, status);
			else
				MenuControl._current.ShowError(null, string.Empty, status);
		}else if(n["errorcode"].AsInt == 911){
			MenuControl._current.ShowError(null, string.Empty, 911);
		}else if(n["errorcode"].AsInt == 141){
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_MAIL_10"), 9102);
		}else if(n["errorcode"].AsInt == 151){
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_MAIL_12"), 9102);
		}else{
			Debug.Log(n.ToString());
			MenuControl._current.ShowError(null, "Unknown error!", 0);
		}
	}

	/// <summary>
	/// Drops a claimed mail from the list and its row; the cockpit's mail mark follows
	/// PlayerData.isMail.
	/// </summary>
	public void RemoveMail(string mailid){
		for(int i = mails.Count - 1; i >= 0; i--){
			if(mails[i].mailid == mailid)
				mails.RemoveAt(i);
		}
		RefreshList();
	}

	public void CloseMail(){
		MenuControl._current.PlayAudioClick(0);
		gameObject.SetActive(false);
	}
}
