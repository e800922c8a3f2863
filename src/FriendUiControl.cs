using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Picks a friend's leader to fight beside the team in the next adventure battle. The choice is kept
/// in statics that the battle reads: friendid goes to ClearAdventure, friendLeader and friendCostumId
/// spawn the extra unit and GameControl.friendData gives its stats.
/// </summary>
public class FriendUiControl : MonoBehaviour {
	public static string friendid = string.Empty;
	public static string friendLeader = string.Empty;
	public static int friendCostumId;

	/// <summary>
	/// Child 0 is the row template and stays hidden; one clone per friend follows it.
	/// </summary>
	public GameObject container;

	void OnEnable(){
		// Every opening starts with no friend chosen.
		ClearFriend();
		GetFriendList();
	}

	void GetFriendList(){
		MenuControl._current.SetErrorCallback(GetFriendList);
		MenuControl._current.ShowLoading();
		PlayerData.GetCurrent().GetFriend(GetFriendListSuccess, MenuControl._current.ShowError);
	}

	void GetFriendListSuccess(string result){
		MenuControl._current.DismissLoading();
		RefreshList();
	}

	/// <summary>
	/// Row children: 0 leader icon, 1 name, 2 player level, 3 leader level and plus, 4 choose button
	/// (its child 0 shows the time left before the friend can help again), 5 chosen mark.
	/// </summary>
	void RefreshList(){
		for(int i = container.transform.childCount - 1; i > 0; i--){
			Destroy(container.transform.GetChild(i).gameObject);
		}

		GameObject template = container.transform.GetChild(0).gameObject;
		template.SetActive(false);

		List<PlayerData.Friend> friends = PlayerData.GetCurrent().friendList;
		for(int i = 0; i < friends.Count; i++){
			PlayerData.Friend friend = friends[i];
			GameObject row = (GameObject)Instantiate(template);
			row.transform.SetParent(container.transform);
			row.transform.localScale = Vector3.one;
			row.transform.localEulerAngles = Vector3.zero;
			row.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -150 * i, 0);

			CharacterData leader = MenuControl._current.charTemplate.GetCharByCode(friend.leader);
			string icon = leader == null ? "00" : leader.icon + (friend.costumeid == 0 ? string.Empty : "_" + friend.costumeid);
			if(!MenuControl._current.charIcon.ContainsKey(icon))
				icon = (leader != null && MenuControl._current.charIcon.ContainsKey(leader.icon)) ? leader.icon : "00";
			row.transform.GetChild(0).GetComponent<Image>().sprite = MenuControl._current.charIcon[icon];

			row.transform.GetChild(1).GetComponent<Text>().text = friend.nama;
			row.transform.GetChild(2).GetComponent<Text>().text = "Lv. " + friend.playerLvl;

			if(leader != null){
				int lvl;
				float exp;
				ExpTable.GetCharLevel(friend.leader, friend.leaderExp, out lvl, out exp);
				row.transform.GetChild(3).GetComponent<Text>().text = "Lv. " + lvl + " +" + GetPlus(friend);
			}else{
				row.transform.GetChild(3).GetComponent<Text>().text = string.Empty;
			}

			// allyCD counts the seconds from the last friend list fetch.
			int cooldown = friend.allyCD - Mathf.FloorToInt(Time.time - PlayerData.GetCurrent().lastGetFriend);
			row.transform.GetChild(4).GetComponent<Button>().interactable = leader != null && cooldown <= 0;
			row.transform.GetChild(4).GetChild(0).GetComponent<Text>().text = cooldown > 0 ? (cooldown / 3600) + "H " + (cooldown % 3600 / 60) + "M" : string.Empty;
			SetChooseListener(row.transform.GetChild(4).GetComponent<Button>(), i);

			row.transform.GetChild(5).gameObject.SetActive(false);
			row.SetActive(true);
		}

		container.GetComponent<RectTransform>().sizeDelta = new Vector2(container.GetComponent<RectTransform>().sizeDelta.x, 150 * friends.Count);
	}

	void SetChooseListener(Button btn, int idx){
		// Rows are cloned from the template, so a copied listener is removed first.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(() => {
			ChooseFriend(idx);
		});
	}

	/// <summary>
	/// Borrows the leader of friend idx of PlayerData.friendList for the next battle.
	/// </summary>
	public void ChooseFriend(int idx){
		MenuControl._current.PlayAudioClick(0);
		PlayerData.Friend friend = PlayerData.GetCurrent().friendList[idx];

		friendid = friend.userid;
		friendLeader = friend.leader;
		friendCostumId = friend.costumeid;

		GameControl.CharacterBattle data = new GameControl.CharacterBattle();
		data.invenid = -1;
		data.code = friend.leader;
		int lvl;
		float exp;
		ExpTable.GetCharLevel(friend.leader, friend.leaderExp, out lvl, out exp);
		data.lvl = lvl;
		data.plus = GetPlus(friend);
		data.costumeid = friend.costumeid;
		data.transcendId = friend.transcendstat;
		GameControl.friendData = data;

		for(int i = 1; i < container.transform.childCount; i++){
			container.transform.GetChild(i).GetChild(5).gameObject.SetActive(i - 1 == idx);
		}
	}

	/// <summary>
	/// No friend joins the next battle. The battle spawns a friend whenever friendLeader is set, PvP
	/// and dungeon too, so the choice must not outlive the battle it was made for.
	/// </summary>
	public static void ClearFriend(){
		friendid = string.Empty;
		friendLeader = string.Empty;
		friendCostumId = 0;
		GameControl.friendData = null;
	}

	// Same as the team's heroes: the plus exp over a fifth of its cap, 0 to 5.
	int GetPlus(PlayerData.Friend friend){
		return friend.leaderPlusExp / (ExpTable.GetPlusExp(friend.leader) / 5);
	}
}
