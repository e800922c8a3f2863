using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
public class PlayerData
{	
	public static PlayerData _current;

	public string userid;
	public string secret;
	public string username;
	public string gid;
	public string aid;
	public string eeid;
	public string mmogid;
	public string fbid;

	// Personal Data
	public float			playerExp;
	public int				leaderid;

	public int[] teamA;
	public int[] teamB;
	public int[] teamC;
	public int[] teamDG;
	public int[] teamPvP;

	public int charSlot;
	public int InventorySlot;

	public int gold;
	public int diamond;
	public int friendpt;
	public int pvppt;

	public int stamina;
	public int staminaMax;
	public float lastStaminaRegen;

	public int staminaPvp;
	public int staminaPvpMax;
	public float lastStaminaPvpRegen;

	public int currTutorialIdx;

	public int dungeonEntry;
	public int dungeonRemaing;
	public int dungeonDay;

	public int kokoBought;

	public float timeToDayChange;

	public int isRate;
	public string notifid;
	public int checkinCount;

	public List<CharacterStatus> characterInventory;
	public IList<ItemInventory> inventory;
	public IList<CostumeInventory> costumeInventory;
	public IList<StageClearance> stageClearance;
	public IList<StageClearance> tutorialClearance;

	public List<QuestCompletion> dailyCompletion;
	public List<AchievementCompletion> achievementCompletion;

	public List<Friend> friendList;

	public List<string> boughtPackage;

	public float lastGetData;
	public float lastGetFriend;

	public bool isDailyCheckin;
	public bool isAchievementDone;
	public bool isQuestDone;
	public bool isMail;
	//flags
	public bool isNewHero;
	public bool isItemNew;
	public bool skippedGoogle;

	//patchver
	public int patchver;

	[System.Serializable]
	public class ItemInventory
	{
		public string itemCode;
		public int inventid;
		public int plusexp;
		public int heroequipping;
		public int heroequipslot;
		public bool isNew;

		public int qty = 1;
		public ItemInventory(string code, int qty = 1, bool isNew = false)
		{
			itemCode = code;
			this.qty = qty;
			this.isNew = isNew;
		}
	}

	[System.Serializable]
	public class StageClearance
	{
		public int star1;
		public int star2;
		public int star3;

		public StageClearance(){}
		public int GetStar()
		{
			int star = 0;
			if(star1 == 1)
				star++;
			
			if(star2 == 1)
				star++;

			if(star3 == 1)
				star++;

			return star;
		}
	}

	[System.Serializable]
	public class CostumeInventory
	{
		public string heroid;
		public int costumeid;
		public int heroequipping;

		public CostumeInventory(string code,int costid, int equipped)
		{
			heroid = code;
			costumeid = costid;
			heroequipping = equipped;
		}
	}

	public class QuestCompletion
	{
		public int id;
		public int current;
		public bool isDone;
		public bool isClaimed;

		public QuestCompletion(int id, int current, bool isDone, bool isClaimed)
		{
			this.id = id;
			this.current = current;
			this.isDone = isDone;
			this.isClaimed = isClaimed;
		}
	}
	
	public class AchievementCompletion
	{
		public int id;
		public int reqId;
		public int current;
		public bool isDone;
		public bool isClaimed;

		public AchievementCompletion(int id, int current, bool isDone, bool isClaimed)
		{
			this.id = id;
			this.current = current;
			this.isDone = isDone;
			this.isClaimed = isClaimed;
		}
	}

	public class Friend
	{
		public string userid;
		public string nama;
		public int playerLvl;
		public string leader;
		public int leaderExp;
		public int leaderPlusExp;
		public int pvpPt;
		public int giftCD;
		public int allyCD;

		public int costumeid;
		public int transcendstat;

		public Friend(string userid, string nama, int playerLvl, string leader, int leaderExp, int leaderPlusExp, int pvpPt, int giftCD, int allyCD, 
			int costumeid, int transcendstat)
		{
			this.userid = userid;
			this.nama = nama;
			this.playerLvl = playerLvl;
			this.leader = leader;
			this.leaderExp = leaderExp;
			this.leaderPlusExp = leaderPlusExp;
			this.pvpPt = pvpPt;
			this.giftCD = giftCD;
			this.allyCD = allyCD;
			this.costumeid = costumeid;
			this.transcendstat = transcendstat;
		}
	}

	bool isTes = true;

	public ServerConnection.PostErrorDelegate onError;
	ServerConnection.PostCompleteDelegate onSuccess;

    List<CharacterStatus> returnHeroes;
	public string customMessage;

    public PlayerData()
	{
		username = string.Empty;
		charSlot = 100;
		characterInventory = new List<CharacterStatus>();
		inventory = new List<ItemInventory>();

		costumeInventory = new List<CostumeInventory>();

		teamA = new int[3]{-1,-1,-1};
		teamB = new int[3]{-1,-1,-1};
		teamC = new int[3]{-1,-1,-1};
		teamDG = new int[3]{-1,-1,-1};

		SaveData.GetCurrent().currTeam = 0;
		staminaMax = 10;
		InventorySlot = 50;
		stageClearance = new List<StageClearance>();
		tutorialClearance = new List<StageClearance>();
		currTutorialIdx = 0;
		friendList = new List<Friend>();

		if(isTes){
		}
	}

	#region basics
	string friendids = string.Empty;

	public static PlayerData GetCurrent()
	{
		if(_current == null){
			_current = new PlayerData();
		}

		return _current;
	}

	public static int GetDevice()
	{
	#if UNITY_ANDROID
		return 0;
	#elif UNITY_IOS
		return 1;
	#else
		return -1;
	#endif
	}

	public void SetTeam(int team, int pos, int id)
	{
		if(team == 0){
			teamA[pos] = id;
		}
		if(team == 1){
			teamB[pos] = id;
		}
		if(team == 2){
			teamC[pos] = id;
		}
		if(team == 3){
			teamDG[pos] = id;
		}
		if(team == 4){
			teamPvP[pos] = id;
		}
	}

	public int GetTeamMemberId(int team, int pos)
	{
		if(team == 0){
			return teamA[pos];
		}
		if(team == 1){
			return teamB[pos];
		}
		if(team == 2){
			return teamC[pos];
		}
		if(team == 3){
			return teamDG[pos];
		}
		if(team == 4){
			return teamPvP[pos];
		}
		return -1;
	}

	public CharacterStatus GetTeamMember(int team, int pos)
	{
		if(team == 0 && teamA[pos] >= 0){
			return GetCharByInvenId(teamA[pos]);
		}
		if(team == 1 && teamB[pos] >= 0){
			return GetCharByInvenId(teamB[pos]);
		}
		if(team == 2 && teamC[pos] >= 0){
			return GetCharByInvenId(teamC[pos]);
		}
		if(team == 3 && teamDG[pos] >= 0){
			return GetCharByInvenId(teamDG[pos]);
		}
		if(team == 4 && teamPvP[pos] >= 0){
			return GetCharByInvenId(teamPvP[pos]);
		}
		return null;
	}

	public int[] GetTeam()
	{
		if(SaveData.GetCurrent().currTeam == 0){
			return teamA;
		}
		if(SaveData.GetCurrent().currTeam == 1){
			return teamB;
		}
		if(SaveData.GetCurrent().currTeam == 2){
			return teamC;
		}
		if(SaveData.GetCurrent().currTeam == 3){
			return teamDG;
		}
		if(SaveData.GetCurrent().currTeam == 4){
			return teamPvP;
		}
		return null;
	}

	public int[] GetTeam(int team)
	{
		if(team == 0){
			return teamA;
		}
		if(team == 1){
			return teamB;
		}
		if(team == 2){
			return teamC;
		}
		if(team == 3){
			return teamDG;
		}
		if(team == 4){
			return teamPvP;
		}
		return null;
	}

	public CharacterStatus GetLeaderChar()
	{
		if(leaderid > 0){
			foreach(CharacterStatus c in characterInventory){
				if(c.invenId == leaderid){
					return c;
				}
			}
		}
		return null;
	}

	public float GetStaminaCooldown(bool isMax = false)
	{
		int extraStamina = (staminaMax - stamina - 1);
		int result = (300 - (Mathf.FloorToInt(lastStaminaRegen) + Mathf.FloorToInt(Time.time - lastGetData))) + (isMax ? extraStamina*300 : 0);
		if(stamina < staminaMax && result < 0 && Time.time != CurrencyBarControl.timeRefresh){
			CurrencyBarControl.timeRefresh = Time.timeSinceLevelLoad;
			int timeToNext = (result / -300) + 1;
			lastStaminaRegen -= timeToNext*300;
			stamina = Mathf.Min(stamina + timeToNext, staminaMax);

			extraStamina = (staminaMax - stamina - 1);
			CurrencyBarControl.AddVer();
			result = (300 - (Mathf.FloorToInt(lastStaminaRegen) + Mathf.FloorToInt(Time.time - lastGetData))) + (isMax ? extraStamina*300 : 0);
			Debug.Log("refreshed at " + CurrencyBarControl.timeRefresh + " " + lastStaminaRegen + " " + result);
		}
		if(stamina >= staminaMax)
			result = 0;

		return result;
	}

	public float GetStaminaPvpCooldown(bool isMax = false)
	{
		int extraStamina = (staminaPvpMax - staminaPvp - 1);
		int result = (1800 - (Mathf.FloorToInt(lastStaminaPvpRegen) + Mathf.FloorToInt(Time.time - lastGetData))) + (isMax ? extraStamina*1800 : 0);
		if(staminaPvp < staminaPvpMax && result < 0 && Time.time != CurrencyBarControl.timeRefreshPvP){
			CurrencyBarControl.timeRefreshPvP = Time.timeSinceLevelLoad;
			int timeToNext = (result / -1800) + 1;
			lastStaminaPvpRegen -= timeToNext*1800;
			staminaPvp = Mathf.Min(staminaPvp + timeToNext, staminaPvpMax);

			extraStamina = (staminaPvpMax - staminaPvp - 1);
			CurrencyBarControl.AddVer();
			result = (1800 - (Mathf.FloorToInt(lastStaminaPvpRegen) + Mathf.FloorToInt(Time.time - lastGetData))) + (isMax ? extraStamina*1800 : 0);
		}
		if(staminaPvp >= staminaPvpMax)
			result = 0;

		return result;
	}
	#endregion

	public void AddInventory(string code, bool isStackable)
	{
		if(isStackable)
		{
			foreach(var item in inventory)
			{
				if(item.itemCode == code)
				{
					item.qty++;
					return;
				}
			}
			inventory.Add(new ItemInventory(code));
		}else{
			inventory.Add(new ItemInventory(code));		
		}
	}

	public void SellItem(int id, float value)
	{
		gold += Mathf.CeilToInt(value / 4);
		if(inventory[id].qty > 1)
			inventory[id].qty--;
		else
			inventory.RemoveAt(id);
	}

	public void GetCharLevel(int id, out int lvl, out float exp)
	{
		GetCharByInvenId(id).GetLevel(out lvl, out exp);
	}

	public bool AddCharacterExp(int id, int exp)
	{
		int prevLvl = 0;
		int currLvl = 0;
		float curplvl = 0;
		GetCharLevel(id, out prevLvl, out curplvl);

		GetCharByInvenId(id).exp += exp;
		GetCharLevel(id, out currLvl, out curplvl);
		if(currLvl != prevLvl){
			return true;
		}
		return false;
	}

	public void EqupInventory(int charIdx, int charSlot, int eqIdx)
	{
		Debug.Log(eqIdx);
		for(int i = 0; i < characterInventory[charIdx].equip.Length; i++){
			if(characterInventory[charIdx].equip[i] == inventory[eqIdx].inventid){
				characterInventory[charIdx].equip[i] = 0;
			}
		}
		characterInventory[charIdx].equip[charSlot] = inventory[eqIdx].inventid;
	}
	
	public void GetPlayerData(ServerConnection.PostCompleteDelegate onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		this.onError = onError;
		this.onSuccess = onSuccess;

		WWWForm form = new WWWForm();

		Debug.Log(SaveData.GetCurrent().userid);

		Debug.Log("suskesnya " + this.onSuccess.Method.ToString() + " diset " + onSuccess.Method.ToString());
		form.AddField("userid",SaveData.GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		if(GetCurrent() != null){
			if(secret != null)
				form.AddField("secret",GetCurrent().secret);
			else
				form.AddField("secret", string.Empty);
		}
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/getplayerdetail.php",form,GetPlayerDataSuccess,this.onError);
	}
	
	public void GetPlayerDataSuccess(string result)
	{	
		MenuControl._current.DismissLoading();

		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1 && status == 1)
		{
			userid = n["data"]["userid"].Value;
			gid = n["data"]["googleid"].Value;
			aid = n["data"]["userid"].Value;
			eeid = n["data"]["8eid"].Value;
			mmogid = n["data"]["mmogid"].Value;
			fbid = n["data"]["facebookid"].Value;
			username = n["data"]["username"].Value;
			playerExp = n["data"]["playerexp"].AsFloat;
			diamond = n["data"]["koko"].AsInt;
			gold = n["data"]["gundu"].AsInt;
			friendpt = n["data"]["friendpt"].AsInt;
			pvppt = n["data"]["pvppt"].AsInt;
			stamina = n["data"]["stamina"].AsInt;
			staminaMax = n["data"]["maxstamina"].AsInt;

			staminaPvp = n["data"]["pvpstamina"].AsInt;
			staminaPvpMax = n["data"]["pvpmaxstamina"].AsInt;

			lastStaminaRegen = n["data"]["laststaminaregensec"].AsFloat;
			lastStaminaPvpRegen = n["data"]["lastpvpstaminaregensec"].AsFloat;
			Debug.Log("staminaPvp " + staminaPvp);
			Debug.Log("lastStaminaPvpRegen " + lastStaminaPvpRegen);
			InventorySlot = n["data"]["maxitemslot"].AsInt;
			charSlot = n["data"]["maxcharslot"].AsInt;
			currTutorialIdx = n["data"]["tutorialidx"].AsInt;
			notifid = n["data"]["notifid"].Value;
			isRate = n["data"]["ratestatus"].AsInt;
			checkinCount = n["data"]["currentreward"].AsInt;

			lastGetData = Time.time;

			kokoBought = n["data"]["kokobought"].AsInt;
			leaderid = n["data"]["leaderid"].AsInt;
			isDailyCheckin = n["data"]["getreward"].AsInt == 1;
			isAchievementDone = n["data"]["achievementdone"].AsInt > 0;
			isQuestDone = n["data"]["questdone"].AsInt > 0;
			isMail = n["data"]["mailnum"].AsInt > 0;
			secret = n["data"]["secret"].Value;

			isNewHero = false;
			JSONArray jsonArr = n["data"]["chars"].AsArray;
			characterInventory = new List<CharacterStatus>();

			teamA = new int[3]{-1, -1, -1};
			teamB = new int[3]{-1, -1, -1};
			teamC = new int[3]{-1, -1, -1};
			teamDG = new int[3]{-1, -1, -1};
			teamPvP = new int[3]{-1, -1, -1};
			
			foreach(JSONNode entry in jsonArr.Childs)
			{	
				CharacterStatus charStat = new CharacterStatus(entry["heroid"].Value);
				charStat.invenId = entry["inventoryid"].AsInt;
				charStat.teampos1 = entry["teamposition1"].AsInt;
				charStat.teampos2 = entry["teamposition2"].AsInt;
				charStat.teampos3 = entry["teamposition3"].AsInt;
				charStat.teamposdg = entry["teampositiondg"].AsInt;
				charStat.teampospvp = entry["teampositionpvp"].AsInt;

				charStat.exp = entry["heroexp"].AsInt;
				charStat.plusexp = entry["heroplusexp"].AsInt;

				charStat.transcendstat = entry["transcendstat"].AsInt;

				charStat.costumeid = entry["costumeid"].AsInt;

				if(MenuControl._current != null)
				{
					charStat.rarity = (int)MenuControl._current.charTemplate.GetCharByCode(charStat.charCode).rarity;
					charStat.tipe = (int)MenuControl._current.charTemplate.GetCharByCode(charStat.charCode).tipe;
					charStat.star = MenuControl._current.charTemplate.GetCharByCode(charStat.charCode).star;
				}

				charStat.isLeader = charStat.invenId == leaderid; 
				charStat.skillLevel = new int[]{entry["skilllv1"].AsInt, entry["skilllv2"].AsInt, entry["skilllv3"].AsInt, entry["skilllv4"].AsInt};
				charStat.isNew = entry["isnew"].AsInt > 0;
				if(charStat.isNew){
					isNewHero = true;
				}
				characterInventory.Add(charStat);
			}
			
			SortHeroes(1);

			JSONArray jsonArr2 = n["data"]["items"].AsArray;
			inventory = new List<ItemInventory>();
			isItemNew = false;
			foreach(JSONNode entry in jsonArr2.Childs)
			{
				ItemInventory item = new ItemInventory(entry["itemid"].Value, entry["amount"].AsInt, entry["isnew"].AsInt > 0);
				item.inventid = entry["inventoryid"].AsInt;
				item.plusexp = entry["itemplusexp"].AsInt;			
				item.heroequipping = entry["equippedonhero"].AsInt;
				item.heroequipslot = entry["equipslot"].AsInt;
				if(item.isNew){
					isItemNew = true;
				}
				inventory.Add(item);
			}
			
			LinkItemToHero();
			
			JSONArray jsonArr3 = n["data"]["costumes"].AsArray;
			costumeInventory = new List<CostumeInventory>();

			foreach(JSONNode entry in jsonArr3.Childs)
			{	
				CostumeInventory costItem = new CostumeInventory(entry["heroid"].Value,entry["costumeid"].AsInt, entry["heroinventoryid"].AsInt);
					costumeInventory.Add(costItem);
			}

			Debug.Log("suskesnya" + onSuccess);
			if(onSuccess != null)
				onSuccess.Invoke(string.Empty);
		}
		else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}

			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
				return;
			}

			onError.Invoke(string.Empty,0);
		}
	}

	public void GetCostumeList(ServerConnection.PostCompleteDelegate onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/hero/costume/getcostumes.php",form,FetchCostumes,onError);

	}

	public void FetchCostumes(string result)
	{
		Debug.Log(result);
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1 && status == 1)
		{
			JSONArray jsonArr3 =  n["data"]["costumes"].AsArray;
			costumeInventory  = new List<CostumeInventory>();
			foreach(JSONNode entry in jsonArr3.Childs)
			{	
				CostumeInventory costItem = new CostumeInventory(entry["heroid"].Value,entry["costumeid"].AsInt, entry["heroinventoryid"].AsInt);
					costumeInventory.Add(costItem);
			}
			onSuccess.Invoke("Success");
			return;
		}
		else if(n["result"].AsInt == 0)
		{
			
			onSuccess.Invoke("Success");
			return;

		}else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}

			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
				Debug.Log(result);
				onError.Invoke("Error Get Costume",0);
			}
		}
	}
	
	public void GetHeroList(ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();
	
		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/hero/getheroes.php",form,FetchCharInventory,onError);

	}

	public CharacterStatus GetCharByInvenId(int invenid)
	{
		foreach(CharacterStatus c in characterInventory){
			if(c.invenId == invenid)
				return c;
		}
		return null;
	}

    public int GetCharIdxByInvenId(int invenid)
    {
        for (int i = 0; i < characterInventory.Count; i++)
        {
            if (characterInventory[i].invenId == invenid)
                return i;
        }
        return -1;
    }

    public int GetCostumeIdxById(int costid,string heroid)
	{
		for(int i = 0; i < costumeInventory.Count; i++)
		{
			if(costumeInventory[i].heroid == heroid &&costumeInventory[i].costumeid == costid)
				return i;
		}
		return -1;
	}

	public int GetCostumeByEquipper(int heroinv)
	{
		for(int i = 0; i < costumeInventory.Count; i++)
		{
			if(costumeInventory[i].heroequipping == heroinv)
				return i;
		}
		return -1;
	}


	public List<CharacterStatus> GetAllCharContainsCode(string code)
	{
		returnHeroes = new List<CharacterStatus>();
		for(int i = 0; i < characterInventory.Count; i++)
		{
			if (characterInventory[i].charCode.Contains(code))
			{
				returnHeroes.Add(characterInventory[i]);
			}
		}

		return returnHeroes;		
	}

	public void GetHeroList(SplashScreenControl splash ,ServerConnection.PostCompleteDelegate onSuccess, ServerConnection.PostErrorDelegate onError)
	{	
		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		splash.SendAPI(ServerConnection.hosturl + "/player/hero/getheroes.php",form,FetchCharInventory,onError);
	}

	public void FetchCharInventory(string result)
	{
		Debug.Log(result);
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1 && status == 1)
		{
			JSONArray jsonArr = n["data"]["chars"].AsArray;
			characterInventory = new List<CharacterStatus>();

			teamA = new int[3]{-1, -1, -1};
			teamB = new int[3]{-1, -1, -1};
			teamC = new int[3]{-1, -1, -1};
			teamDG = new int[3]{-1, -1, -1};
			teamPvP = new int[3]{-1, -1, -1};
			
			foreach(JSONNode entry in jsonArr.Childs)
			{	
				CharacterStatus charStat = new CharacterStatus(entry["heroid"].Value);
				charStat.invenId = entry["inventoryid"].AsInt;
				charStat.teampos1 = entry["teamposition1"].AsInt;
				charStat.teampos2 = entry["teamposition2"].AsInt;
				charStat.teampos3 = entry["teamposition3"].AsInt;
				charStat.teamposdg = entry["teampositiondg"].AsInt;
				charStat.teampospvp = entry["teampositionpvp"].AsInt;

				charStat.exp = entry["heroexp"].AsInt;
				charStat.plusexp = entry["heroplusexp"].AsInt;

				charStat.transcendstat = entry["transcendstat"].AsInt;

				charStat.costumeid = entry["costumeid"].AsInt;

				if(MenuControl._current != null)
				{
					charStat.rarity = (int)MenuControl._current.charTemplate.GetCharByCode(charStat.charCode).rarity;
					charStat.tipe = (int)MenuControl._current.charTemplate.GetCharByCode(charStat.charCode).tipe;
					charStat.star = MenuControl._current.charTemplate.GetCharByCode(charStat.charCode).star;
				}

				charStat.isLeader = charStat.invenId == leaderid; 
				charStat.skillLevel = new int[]{entry["skilllv1"].AsInt, entry["skilllv2"].AsInt, entry["skilllv3"].AsInt, entry["skilllv4"].AsInt};
				characterInventory.Add(charStat);
			}
			
			SortHeroes(1);
			onSuccess.Invoke("Success");
		}
		else if(n["result"].AsInt == 0)
		{
			
			onSuccess.Invoke("Success");
		}else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}

			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
				Debug.Log(result);
				onError.Invoke("Error Get Heroes",0);
			}
		}
	}

	public void SetTeamComp(int team, int pos, int heroidx, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		Debug.Log(team + " " + pos + " " + heroidx);
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		if(team==5)
		{
			form.AddField("team", "pvp");
		}
		else if(team==4)
		{
			form.AddField("team", "dg");
		}
		else
		{
			form.AddField("team",team);
		}
		
		form.AddField("teamposition",pos+1);
        form.AddField("inventoryid", heroidx);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/hero/setteam.php",form,SetTeamCompSuccess,onError);
	}

	public void SetTeamCompSuccess(string result)
	{
		Debug.Log(result);
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1 && status == 1)
		{
			onSuccess.Invoke("Success");
		}else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}

			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
				return;
			}

			if(n["errorcode"].AsInt == 131){
				MenuControl._current.SetErrorCallback(null);
				onError.Invoke(WordingControl.GetLocalizedString("NOTIF_SAMEHERO"),0);
				return;
			}
			onError.Invoke("Error",0);
		}
	}

    public void RemoveTeam(int heroidx, ServerConnection.PostCompleteDelegate onSuccess, ServerConnection.PostErrorDelegate onError)
    {
        WWWForm form = new WWWForm();

        form.AddField("userid", userid);
        if (heroidx>=0)
        {
            form.AddField("inventoryid", heroidx);
        }
        else
        {
            form.AddField("inventoryid", -1);
        }
        form.AddField("devicetype", GetDevice());
        form.AddField("secret", GetCurrent().secret);


        this.onError = onError;
        this.onSuccess = onSuccess;

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/hero/removeteam.php", form, RemoveTeamSuccess, onError);
    }

    public void RemoveTeamSuccess(string result)
    {
        Debug.Log(result);
        JSONNode n = JSON.Parse(result);

        int status = GetCurrent().ServerStatus(n["appver"].ToString());

        if (n["result"].AsInt == 1 && status == 1)
        {
            onSuccess.Invoke("Success");
        }
        else
        {
            if (status != 1)
            {
                if (status == 131)
                {
                    onError.Invoke(PlayerData.GetCurrent().customMessage, status);
                }
                else
                {
                    onError.Invoke(string.Empty, status);
                }
                return;
            }

            if (n["errorcode"].AsInt == 911)
            {
                onError.Invoke(string.Empty, n["errorcode"].AsInt);
                return;
            }

            onError.Invoke("Error Set Team", 0);
        }
    }

	public void EquipItemOnHero(int heroidx, int equipidx, int slot,  ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("inventoryidhero",heroidx);
		form.AddField("inventoryiditem",equipidx);
		form.AddField("equipslot",slot);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/item/setequipitem.php",form,SetTeamCompSuccess,onError);
	}

	public void UnEquipItem(int equipidx, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("inventoryiditem",equipidx);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/item/unequipitem.php",form,SetTeamCompSuccess,onError);
	}

	public CharacterStatus GetHeroByInvenId(int invenid)
	{
		CharacterStatus temp = null;
		foreach(CharacterStatus c in characterInventory)
		{
			if(c.invenId == invenid)
				return c;
		}
		return temp;
	}
	
	private void EquipItemOnHeroSuccess(string result)
	{
		JSONNode n = JSON.Parse(result);
		if(n["result"].AsInt == 1)
		{
			onSuccess.Invoke("Success");
		}
		else
		{			
			onError.Invoke("Error Equip Item",0);
		}
	}

	public void PowerUpHero(int baseH, int h1, int h2, int h3, int h4, int h5,ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("mainheroinvid",baseH);
		form.AddField("hero1invid",h1 >= 0 ? h1 : -1);
		form.AddField("hero2invid",h2 >= 0 ? h2 : -1);
		form.AddField("hero3invid",h3 >= 0 ? h3 : -1);
		form.AddField("hero4invid",h4 >= 0 ? h4 : -1);
		form.AddField("hero5invid",h5 >= 0 ? h5 : -1);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/hero/poweruphero.php",form,PowerUpHeroSuccess,onError);
	}
	
	private void PowerUpHeroSuccess(string result)
	{
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1 && status == 1)
		{
			onSuccess.Invoke(result);
		}
		
		else if(n["errorcode"] != null && n["errorcode"].AsInt == 111)
		{
			onError.Invoke(WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_01"),9101);
		}else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}
			Debug.Log(result);
			onError.Invoke("Error",0);
		}
	}

	public void RankUpHero(int hero,  ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		

		form.AddField("userid",GetCurrent().userid);
		form.AddField("heroinvid",hero);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/hero/evolvehero.php",form,RankUpHeroSuccess,onError);
	}
	
	private void RankUpHeroSuccess(string result)
	{
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1 && status == 1)
		{
			onSuccess.Invoke(result);
		}
		else if(n["errorcode"] != null && n["errorcode"].AsInt == 171)
		{
			onError.Invoke(WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_04"),9104);
		}
		else if(n["errorcode"] != null && n["errorcode"].AsInt == 161)
		{
			onError.Invoke(WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_01"),9101);
		}
		else if(n["errorcode"] != null && n["errorcode"].AsInt == 151)
		{
			onError.Invoke(WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_08"),0);
		}
		else if(n["errorcode"] != null && n["errorcode"].AsInt == 181)
		{
			onError.Invoke(WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_09"),0);
		}
		else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}
			
			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
				onError.Invoke("Error",0);				
			}
		}
	}

	public void TranscendHero(int baseH, int tumbal, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("hero1invid",baseH);
		form.AddField("hero2invid",tumbal);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/hero/transcendhero.php",form,TranscendHeroSuccess,onError);
	}
	
	private void TranscendHeroSuccess(string result)
	{
		JSONNode n = JSON.Parse(result);
		Debug.Log(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1 && status == 1)
		{
			onSuccess.Invoke(result);
		}
		
		else if(n["errorcode"] != null && n["errorcode"].AsInt == 211)
		{
			onError.Invoke(WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_01"),9101);
		}else if(n["errorcode"] != null && n["errorcode"].AsInt == 191)
		{
			onError.Invoke(WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_01"),9101);
		}else if(n["errorcode"] != null && n["errorcode"].AsInt == 141)
		{
			onError.Invoke(WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_01"),9101);
		}
		else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}
			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
				onError.Invoke("Error",0);
			}
		}
	}

	public void SellHero(int invenid, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("selltype",0);
		form.AddField("inventoryid",invenid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/sell/dosell.php",form,SellHeroSuccess,onError);
	}
	
	private void SellHeroSuccess(string result)
	{
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1 && status == 1)
		{
			onSuccess.Invoke(result);
		}else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}
			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
				Debug.Log(result);
				onError.Invoke("Error Sell Hero",0);
			}
		}
	}

	public void GetInventory(ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/item/getitems.php",form,FetchItemInventory,onError);
	}

	public void GetInventory(SplashScreenControl splash ,ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		WWWForm form = new WWWForm();
		
		form.AddField("userid",SaveData.GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		splash.SendAPI(ServerConnection.hosturl + "/player/item/getitems.php",form,FetchItemInventory,onError);
	}

	public void FetchItemInventory(string result)
	{		
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1 && status == 1)
		{
			JSONArray jsonArr = n["data"]["items"].AsArray;
			inventory = new List<ItemInventory>();
			
			foreach(JSONNode entry in jsonArr.Childs)
			{
				ItemInventory item = new ItemInventory(entry["itemid"].Value, entry["amount"].AsInt, entry["isnew"].AsInt > 0);
				item.inventid = entry["inventoryid"].AsInt;
				item.plusexp = entry["itemplusexp"].AsInt;			
				item.heroequipping = entry["equippedonhero"].AsInt;
				item.heroequipslot = entry["equipslot"].AsInt;
				inventory.Add(item);
			}
			
			LinkItemToHero(true);
		}
		else if(n["result"].AsInt == 0)
		{
			inventory = new List<ItemInventory>();			
			LinkItemToHero(true);
		}
		else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}

			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
				Debug.Log(result);
				onError.Invoke("Error Get Items",0);
			}
		}
	}

	public ItemInventory GetItemByInvenId(int invenid)
	{
		ItemInventory temp = null;
		foreach(ItemInventory c in inventory)
		{
			if(c.inventid == invenid)
				return c;
		}
		return temp;
	}

	public int GetItemCount(string code)
	{
		int count = 0;
		foreach(ItemInventory c in inventory)
		{
			if(c.itemCode == code){
				count += c.qty;
			}
		}

		return count;	
	}

	public void SellItem(int invenid, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("selltype",1);
		form.AddField("inventoryid",invenid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);
		form.AddField("amount",1);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/sell/dosell.php",form,SellItemSuccess,onError);
	}
	
	private void SellItemSuccess(string result)
	{
		JSONNode n = JSON.Parse(result);
		if(n["result"].AsInt == 1)
		{
			onSuccess.Invoke(result);
		}else
		{			
			Debug.Log(result);
			onError.Invoke("Error Sell Item",0);
		}
	}
	
	public void LinkItemToHero(bool onSuccessCall = false)
	{
		if(inventory == null || characterInventory == null)
        {
            if (onSuccess != null && onSuccessCall)
                onSuccess.Invoke("Success");
            return;
        }
		for(int i = 0; i < inventory.Count; i++)
		{
			if(inventory[i].heroequipping > 0){
				foreach(CharacterStatus c in characterInventory){
					if(c.invenId == inventory[i].heroequipping){
						c.equip[inventory[i].heroequipslot] = inventory[i].inventid;
					}
				}
			}
		}

		if(onSuccess != null && onSuccessCall)
			onSuccess.Invoke("Success");
	}

	public void SortHeroes(int tipe, bool isDescending = true)
	{
		characterInventory.Sort((CharacterStatus x, CharacterStatus y)=>{return x.CompareTo(y, tipe, isDescending);});

		foreach(CharacterStatus ch in characterInventory){
			if(ch.teampos1 > 0){
				teamA[ch.teampos1-1] = ch.invenId;
			}
			if(ch.teampos2 > 0){
				teamB[ch.teampos2-1] = ch.invenId;
			}
			if(ch.teampos3 > 0){
				teamC[ch.teampos3-1] = ch.invenId;
			}
			if(ch.teamposdg > 0){
				teamDG[ch.teamposdg-1] = ch.invenId;
			}
			if(ch.teampospvp > 0){
				teamPvP[ch.teampospvp-1] = ch.invenId;
			}
		}
	}

	public void GetAdventure(ServerConnection.PostCompleteDelegate onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		Debug.Log("GET ADVENTUR");
		if(MenuControl._current != null)
			MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		if(MenuControl._current != null)
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/adventure/getstars.php",form,FetchGetAdventureStatus,onError);
		else if(SplashScreenControl._current != null)
			SplashScreenControl._current.SendAPI(ServerConnection.hosturl + "/player/adventure/getstars.php",form,FetchGetAdventureStatus,onError);
	}


	public void FetchGetAdventureStatus(string result)
	{	
		Debug.Log("FETCH GET ADV DON");
		Debug.Log(result);
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt >= 0  && status == 1)
		{
			JSONNode data = n["data"];
			JSONArray jsonArr = data["tutorial"].AsArray;
			JSONArray jsonArr2 = data["adventure"].AsArray;

			tutorialClearance = new List<StageClearance>();
			foreach(JSONNode entry in jsonArr.Childs)
			{
				StageClearance t = new StageClearance();
				t.star1 = entry["star1"].AsInt;
				t.star2 = entry["star2"].AsInt;
				t.star3 = entry["star3"].AsInt;
				
				tutorialClearance.Add(t);
			}

			stageClearance = new List<StageClearance>();
			foreach(JSONNode entry in jsonArr2.Childs)
			{
				StageClearance t = new StageClearance();
				t.star1 = entry["star1"].AsInt;
				t.star2 = entry["star2"].AsInt;
				t.star3 = entry["star3"].AsInt;
				
				stageClearance.Add(t);
			}


			if(onSuccess != null)
				onSuccess.Invoke("success");
		}
		else
		{	
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}
			
			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
				Debug.Log(result);
				onError.Invoke("Error",0);
			}
		}
	}

	public void StartAdventure(int world, int stage,  ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		if(SceneManager.GetActiveScene().name == "MainMenu")
			PlanetChooseControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("world",world+1);
		form.AddField("stage",stage);
		form.AddField("currteam",SaveData.GetCurrent().currTeam+1);
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;
		if(SceneManager.GetActiveScene().name == "MainMenu")
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/adventure/stagestart.php",form,StartAdventureSuccess,onError);

		if(SceneManager.GetActiveScene().name == "battle")
			GameControl._current.SendAPI(ServerConnection.hosturl + "/player/adventure/stagestart.php",form,StartAdventureSuccess,onError);
			
	}
	
	private void StartAdventureSuccess(string result)
	{
		Debug.Log(result);

		if(SceneManager.GetActiveScene().name == "MainMenu")
			PlanetChooseControl._current.DismissLoading();

		JSONNode n = JSON.Parse(result);

		if(n["result"].AsInt == 1 )
		{
			onSuccess.Invoke("Success");
		}
		
		else
		{			
			if(n["errorcode"] != null && n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else if(n["errorcode"] != null && n["errorcode"].AsInt == 131){
				onError.Invoke(WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_07"),9107);
			}
			else if(n["errorcode"] != null && n["errorcode"].AsInt == 141){
				onError.Invoke(WordingControl.GetLocalizedString("UI_MAIL_10"),9102);
			}
			else if(n["errorcode"] != null && n["errorcode"].AsInt == 151){
				onError.Invoke(WordingControl.GetLocalizedString("UI_MAIL_12"),9102);
			}else{
				onError.Invoke("Error",0);
			}
		}
	}

	public void ClearAdventure(int world, int stage, int heroalive, bool star1, bool star2, bool star3, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		Debug.Log(string.Empty + world + " " + stage);
		GameControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("world",world);
		form.AddField("stage",stage);
		form.AddField("heroalive",heroalive);
		form.AddField("star1",star1 ? 1 : 0);
		form.AddField("star2",star2 ? 1 : 0);
		form.AddField("star3",star3 ? 1 : 0);


		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		GameControl._current.SendAPI(ServerConnection.hosturl + "/player/adventure/stagecleared.php",form,ClearAdventureSuccess,onError);
	}

	public void ClearAdventure(int world, int stage, int heroalive, bool star1, bool star2, bool star3, string friendid ,ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		Debug.Log(string.Empty + world + " " + stage);
		GameControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("world",world);
		form.AddField("stage",stage);
		form.AddField("friendid",friendid);
		form.AddField("heroalive",heroalive);
		form.AddField("star1",star1 ? 1 : 0);
		form.AddField("star2",star2 ? 1 : 0);
		form.AddField("star3",star3 ? 1 : 0);


		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		GameControl._current.SendAPI(ServerConnection.hosturl + "/player/adventure/stagecleared.php",form,ClearAdventureSuccess,onError);
	}
	
	public void ClearAdventureSuccess(string result)
	{		
		GameControl._current.DismissLoading();

		Debug.Log(result);
		JSONNode n = JSON.Parse(result);

		if(n["result"].AsInt == 1 )
		{
			onSuccess.Invoke(result);
		}
		
		else
		{			
				Debug.Log(result);
				onError.Invoke("Error",0);
		}
	}

	public void ExtraLoot(int world, int stage, int heroalive, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		Debug.Log(string.Empty + world + " " + stage);
		GameControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("world",world);
		form.AddField("heroalive",heroalive);
		form.AddField("stage",stage);


		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		GameControl._current.SendAPI(ServerConnection.hosturl + "/player/adventure/extrareward.php",form,ClearAdventureSuccess,onError);
	}
	
	public void ExtraLootSuccess(string result)
	{		
		GameControl._current.DismissLoading();

		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1 && status == 1)
		{
			onSuccess.Invoke(result);
		}
		
		else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}

			Debug.Log(result);
			onError.Invoke("Error",0);
		}
	}

	public void GetDungeon(ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/specialdungeon/dungeonget.php",form,GetDungeonSuccess,onError);
	}
	
	public void GetDungeonSuccess(string result)
	{
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1 && status == 1)
		{
			dungeonDay = n["data"]["day"].AsInt;
			dungeonEntry = n["data"]["totalpart"].AsInt;
			dungeonRemaing = n["data"]["timediff"].AsInt;

			onSuccess.Invoke(string.Empty);
		}
		else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}

			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
				onError.Invoke(string.Empty,0);
			}
		}
	}

	public void StartDungeon(ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("paidentry",1);
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/specialdungeon/dungeonstart.php",form,StartDungeonSuccess,onError);
	}
	
	private void StartDungeonSuccess(string result)
	{
		Debug.Log(result);
		JSONNode n = JSON.Parse(result);

		if(n["result"].AsInt == 1 )
		{
			onSuccess.Invoke("Success");
		}
		
		else if(n["errorcode"] != null)
		{			
			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else if(n["errorcode"].AsInt == 121){
				onError.Invoke(WordingControl.GetLocalizedString("UI_SHOP_08"),9103);
			}else if(n["errorcode"].AsInt == 131){
				onError.Invoke(WordingControl.GetLocalizedString("UI_MAIL_10"),9102);
			}else{
				onError.Invoke("Error " + n["errorcode"],0);
			}
		}else{
			onError.Invoke("Error",0);
		}
	}

	public void ClearDungeon(ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		GameControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("devicetype",GetDevice());

		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		GameControl._current.SendAPI(ServerConnection.hosturl + "/player/specialdungeon/dungeoncleared.php",form,ClearAdventureSuccess,onError);
	}
	
	public void ClearDungeonSuccess(string result)
	{		
		GameControl._current.DismissLoading();

		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1  && status == 1)
		{
			onSuccess.Invoke(result);
		}
		
		else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
			}

			onError.Invoke("Error",0);
		}
	}

	public void GetDailyQuest(ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();

		form.AddField("userid",SaveData.GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/dailyquest/getquestlist.php",form,GetDailyQuestSuccess,onError);
	}


	private void GetDailyQuestSuccess(string result)
	{
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1  && status == 1)
		{
			dailyCompletion = new List<QuestCompletion>();
			JSONArray jsonArr = n["data"]["completion"].AsArray;
			foreach(JSONNode entry in jsonArr.Childs)
			{
				dailyCompletion.Add(new QuestCompletion(entry["questid"].AsInt, entry["progress"].AsInt, 
					entry["isdone"].AsInt == 1, entry["claimed"].AsInt == 1));
			}
			timeToDayChange = n["data"]["dayend"].AsInt;

			GetAchievement(onSuccess,onError);
		}
		
		else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}
			
			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
				onError.Invoke("Error get daily quest.", 0);
			}
		}
	}

	public void ClaimDailyQuest(int id, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("questid",id);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/dailyquest/claimreward.php",form,ClaimDailySucces,onError);
	}

	private void ClaimDailySucces(string result)
	{
		Debug.Log(result);

		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1  && status == 1)
		{
			
			onSuccess.Invoke(n["data"].Value);
		}
		
		else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}
			
			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
			if(MenuControl._current != null)
			{
					MenuControl._current.SetErrorCallback(null);
			}
				onError.Invoke("Error Claim",0);
			}
		}
	}

	public void GetAchievement(ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();

		form.AddField("userid",SaveData.GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/achievement/getachievementlist.php",form,GetAchievementSuccess,onError);
	}


	private void GetAchievementSuccess(string result)
	{
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1  && status == 1)
		{
			achievementCompletion = new List<AchievementCompletion>();
			JSONArray jsonArr = n["data"].AsArray;
			foreach(JSONNode entry in jsonArr.Childs)
			{
				achievementCompletion.Add(new AchievementCompletion(entry["achievementid"].AsInt, entry["progress"].AsInt, 
					entry["isdone"].AsInt == 1, entry["claimed"].AsInt == 1));
			}

			onSuccess.Invoke(result);
		}
		
		else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}
			
			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
				onError.Invoke("Error get daily quest.", 0);
			}
		}
	}

	public void ClaimAchievement(int id, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("achievementid",id);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/achievement/claimreward.php",form,ClaimAchievementSucces,onError);
	}

	private void ClaimAchievementSucces(string result)
	{
		Debug.Log(result);

		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if(n["result"].AsInt == 1  && status == 1)
		{
			onSuccess.Invoke(n["data"].Value);
		}
		
		else
		{			
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}

			if(n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
			if(MenuControl._current != null)
			{
					MenuControl._current.SetErrorCallback(null);
			}
				onError.Invoke("Error Claim",0);
			}
		}
	}

	public void GetGachaHero(int type,ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		MenuControl._current.ShowLoading();


		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("gachatype",0);
		form.AddField("gachacategory",type);

		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/gacha/dogacha.php",form,GetGachaHeroSuccess,onError);
	}
	
	private void GetGachaHeroSuccess(string result)
	{
		Debug.Log(result);

		JSONNode n = JSON.Parse(result);

		if(n["result"].AsInt == 1 )
		{
			onSuccess.Invoke(n["data"].Value);
		}
		
		else if(n["errorcode"].AsInt == 141)
		{			
			onError.Invoke(WordingControl.GetLocalizedString("UI_SHOP_08"),0);
		}
		else if(n["errorcode"].AsInt == 151)
		{			
			MenuControl._current.ShowError(WordingControl.GetLocalizedString("UI_MAIL_10"),9102);
		}else
		{
			Debug.Log(result);
			onError.Invoke("Error getting gacha " + n["errorcode"],0);
		}
	}

	public void ClearPvp(string opponentId, bool isWin,  ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		GameControl._current.ShowLoading();

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("win",isWin ? 1 : 0);
		form.AddField("opponentid",opponentId);

		this.onError  = onError;
		this.onSuccess = onSuccess;
		
		GameControl._current.SendAPI(ServerConnection.hosturl + "/player/pvp/battledone.php",form,ClearPvpSuccess,onError);
	}
	
	public void ClearPvpSuccess(string result)
	{		
		GameControl._current.DismissLoading();

		JSONNode n = JSON.Parse(result);

		if(n["result"].AsInt == 1 )
		{
			onSuccess.Invoke(result);
		}
		
		else
		{			
			onError.Invoke("Error",0);
		}
	}
	
	public void AddFriend(string friend, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		if(friendids == string.Empty)
		{
			AddFriendSuccess("{\"result\":\"1\"}");
			return;
		}

		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("friendid",friend);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		if(MenuControl._current != null)
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/friend/addfriend.php",form,AddFriendSuccess,onError);
		else if (SplashScreenControl._current != null)
			SplashScreenControl._current.SendAPI(ServerConnection.hosturl + "/player/friend/addfriend.php",form,AddFriendSuccess,onError);
	}
	
	public void AddFriendSuccess(string result)
	{
		if(MenuControl._current != null)
		{
			MenuControl._current.DismissLoading();
		}

		Debug.Log(result);

		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if((n["result"].AsInt == 1 || n["result"].AsInt == 0) && status == 1)
		{
			GetFriend(onSuccess,onError);
		}
		else
		{
			if(onError != null)
			{		
				if(status != 1)
				{					
					if(status == 131){
						onError.Invoke(PlayerData.GetCurrent().customMessage,status);
					}else{
						onError.Invoke(string.Empty,status);
					}
					return;
				}

				if(n["errorcode"].AsInt == 911){
					onError.Invoke(string.Empty,n["errorcode"].AsInt);
				}else{
					onError.Invoke("AddFriend Error",0);
				}
			}
		}
	}

	public void SetFB(string facebookid,string friendids, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError, 
		string email = "", string firstname = "", string lastname = "")
	{
		WWWForm form = new WWWForm();

		if(GetCurrent().userid != null && GetCurrent().userid != string.Empty)
			form.AddField("userid",GetCurrent().userid);

		form.AddField("facebookid",facebookid);
		if(email != string.Empty)
			form.AddField("email",email);
		if(firstname != string.Empty)
			form.AddField("firstname",firstname);
		if(lastname != string.Empty)
			form.AddField("lastname",lastname);

		this.onError  = onError;
		this.onSuccess = onSuccess;
		this.friendids = friendids;


		if (SceneManager.GetActiveScene().name == "MainMenu")
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/setfacebook.php", form, SetFBSuccess, onError);
		else if (SceneManager.GetActiveScene().name == "Splash")
			SplashScreenControl._current.SendAPI(ServerConnection.hosturl + "/player/setfacebook.php", form, SetFBSuccess, onError);
	}
	
	public void SetFBSuccess(string result)
	{
		Debug.Log("FB " + result);

		JSONNode n = JSON.Parse(result);

		if(n["result"].AsInt == 1)
		{
			GetCurrent().fbid = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
			if(SettingControlUI._current != null){
				SettingControlUI._current.RefreshSocialButtons();
			}

			AddFriend(friendids,onSuccess,onError);
		}
		else
		{
			if(SettingControlUI._current != null)
				SettingControlUI._current.LogOutFB();

			if(n["result"].AsInt == -1)
			{
				if(n["errorcode"].AsInt == 121){
					Debug.Log(n["fbid"].Value);

					if(SceneManager.GetActiveScene().name == "MainMenu")
					{
						if(n["fbid"].Value != this.fbid){
							MenuControl._current.GetSavedGameFB(n["fbid"].Value);
						}else{
							AddFriend(friendids,onSuccess,onError);
							return;
						}
					}
					else if(SceneManager.GetActiveScene().name == "Splash")
						SplashScreenControl._current.GetSavedGameFB(n["fbid"].Value);

				}else if(n["errorcode"].AsInt == 131 && SceneManager.GetActiveScene().name == "Splash"){
					this.fbid = n["fbid"].Value;
					SplashScreenControl._current.Register();	
				}
			}

			if(onError != null)
				onError.Invoke("Error FB",0);
		}
	}

	public void GetFriend(ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;
		Debug.Log("Fetch Friendlist ");
		if(MenuControl._current != null)
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/friend/getfriendlist.php",form,GetFriendSuccess,onError);
		else if (SplashScreenControl._current != null)
			SplashScreenControl._current.SendAPI(ServerConnection.hosturl + "/player/friend/getfriendlist.php",form,GetFriendSuccess,onError);
	}
	
	public void GetFriendSuccess(string result)
	{
		Debug.Log("Friendlist " + result);

		if(MenuControl._current != null)
		{
			MenuControl._current.DismissLoading();
		}
		
		JSONNode n = JSON.Parse(result);
		if(n["result"].AsInt == 1)
		{
			lastGetFriend = Time.time;
			friendList = new List<Friend>();
			JSONArray jsonArr = n["data"].AsArray;
			foreach(JSONNode entry in jsonArr.Childs)
			{

				Debug.Log(entry["leaderid"].Value);
				friendList.Add(new Friend(entry["friendid"].Value,entry["username"].Value,entry["playerlv"].AsInt, entry["leaderid"].Value,
					entry["leaderexp"].AsInt, entry["leaderplusexp"].AsInt, entry["pvppt"].AsInt, entry["fpcd"].AsInt, entry["friendcd"].AsInt,
				               entry["costumeid"].AsInt, entry["transcendstat"].AsInt));
			}
			onSuccess.Invoke(result);
		}
		else
		{
			if(onError != null && n["errorcode"].AsInt == 911)
			{
				onError.Invoke(string.Empty,n["errorcode"].AsInt);
				return;
			}
			onError.Invoke("Error FB",0);
		}
	}

	public void SetSocial(string socid, ServerConnection.PostCompleteDelegate  onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		WWWForm form = new WWWForm();
		form.AddField("userid",SaveData.GetCurrent().userid);
		form.AddField("googleid",socid);

		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/setsocial.php",form,SetSocialSuccess,onError);
	}

	public void SetSocialSuccess(string result)
	{
		onSuccess.Invoke(result);
	}

	public void SetTutorialIdx(int idx, ServerConnection.PostCompleteDelegate onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		WWWForm form = new WWWForm();
		form.AddField("userid",GetCurrent().userid);
		form.AddField("tutorialidx",idx);
		
		this.onError  = onError;
		this.onSuccess = onSuccess;		

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/setcurrenttutorial.php",form,SetTutorialIdxSuccess,onError);
	}

	public void SetTutorialIdxSuccess(string result)
	{
		Debug.Log(result);
		if(onSuccess != null)
			onSuccess.Invoke(result);
	}
	#region debugging
	public void ViewHeroList()
	{
		WWWForm form = new WWWForm();
		form.AddField("userid",SaveData._current.userid);
		
		onError = null;
		onSuccess = null;
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/hero/viewlist.php",form,null,null);
	}

	public void ViewItemList()
	{
		WWWForm form = new WWWForm();
		form.AddField("userid",SaveData._current.userid);
		
		onError = null;
		onSuccess = null;
		
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/item/viewlist.php",form,null,null);
	}
	#endregion

	public void GetPvpReward(ServerConnection.PostCompleteDelegate onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		Debug.Log("getrewad");
		WWWForm form = new WWWForm();

		form.AddField("userid", GetCurrent().userid);
		form.AddField("devicetype", GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/pvp/getreward.php", form, GetPvpRewardSuccess, onError);
	}

	private void GetPvpRewardSuccess(string result)
	{
		Debug.Log(result);
		JSONNode n = JSON.Parse(result);

		int status = GetCurrent().ServerStatus(n["appver"].ToString());

		if (n["result"].AsInt == 1 && status == 1)
		{
			onSuccess.Invoke(result);
		}
		else
		{
			if(status != 1)
			{					
				if(status == 131){
					onError.Invoke(PlayerData.GetCurrent().customMessage,status);
				}else{
					onError.Invoke(string.Empty,status);
				}
				return;
			}

			if (n["errorcode"].AsInt == 911){
				onError.Invoke(string.Empty, n["errorcode"].AsInt);
			}
			else if (n["errorcode"].AsInt == 121){
				MenuControl._current.SetErrorCallback(null);
				onError.Invoke(WordingControl.GetLocalizedString("UI_PVP_NOTIF_03"), 0);
			}
			else{
				MenuControl._current.SetErrorCallback(null);
				onError.Invoke("Error claiming reward!", 0);
			}
		}
	}

	public void GetUnlockedHeroCodex(ServerConnection.PostCompleteDelegate onSuccess, ServerConnection.PostErrorDelegate onError)
	{
		WWWForm form = new WWWForm();
		
		form.AddField("userid",GetCurrent().userid);
		form.AddField("devicetype",GetDevice());
		form.AddField("secret",GetCurrent().secret);


		this.onError  = onError;
		this.onSuccess = onSuccess;

		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/hero/getheroescodex.php",form,GetUnlockedHeroCodexSuccess,onError);
	}

	private void GetUnlockedHeroCodexSuccess(string result)
	{
		JSONNode n = JSON.Parse(result);
		if(n["result"].AsInt == 1)
		{
			if(onSuccess != null)
				onSuccess.Invoke(result);
		}else{
			if(n["errorcode"].AsInt == 911){
				if(onError != null)
					onError.Invoke(string.Empty,n["errorcode"].AsInt);
			}else{
				if(onError != null)
					onError.Invoke(result,0);
			}
		}
	}

	public static bool VersionCheck(string version)
	{
		string[] appver = Application.version.Split('.');
		string[] check = version.Split('.');
		if(appver.Length == check.Length && int.Parse(appver[0]) == int.Parse(check[0]) && (int.Parse(appver[1]) > int.Parse(check[1]) 
			|| int.Parse(appver[1]) == int.Parse(check[1]) && int.Parse(appver[2]) >= int.Parse(check[2])))
		{
			return true;
		}

		return false;
	}

	public int ServerStatus(string result)
	{
		if(result != null && result != string.Empty)
		{
			JSONNode n = JSON.Parse(result);
			if(n["online"].AsInt == 1 && n["forcekick"].AsInt != 1 && 
				n["maintenance"].AsInt == 0 && VersionCheck(n["appver"].Value) && n["patchver"].AsInt == GetCurrent().patchver)
			{
				return 1;
			}else if (n["customtext"].Value != string.Empty && n["customtext"].Value != null){
				customMessage = n["customtext"].Value;
				return 131;
			}
			else if(n["online"].AsInt != 1)
			{
				return 101;
			}
			else if(n["maintenance"].AsInt == 1)
			{
				return 111;
			}
			else if(n["appver"].Value != Application.version || n["patchver"].AsInt != GetCurrent().patchver)
			{
				return 121;
			}
			else
			{
				return 101;
			}
		}else{
			return 1;
		}
	}

	public bool CheckCostumeIsOwned(string herocode,int costumeid)
	{
		if(costumeid == 0){
			return true;
		}
		
		for(int i = 0; i < costumeInventory.Count; i++)
		{
			if(costumeInventory[i].heroid == herocode &&costumeInventory[i].costumeid == costumeid)
				return true;
		}
		
		return false;
	}
	
	public bool CheckCostumeIsEquipped(string herocode,int costumeid)
	{
		Debug.Log("kode" + herocode + "kostum" + costumeid);
		for(int i = 0; i < characterInventory.Count; i++)
		{
			if(characterInventory[i].charCode.Contains( herocode) && characterInventory[i].costumeid == costumeid)
			{
				Debug.Log("ketemu");
				return true;
			}
		}
		Debug.Log("kaga");
		return false;
	}

	public void CostumeEquip(int heroinvid, int costumeid, string heroid)
	{
		Debug.Log("costidx" + GetCostumeIdxById(costumeid, heroid));
		Debug.Log("cst" + costumeid + "cst" + costumeid);
		int tempidx = GetCostumeByEquipper(heroinvid);
		if(tempidx != -1){
			costumeInventory[tempidx].heroequipping = 0;
		}
		if(costumeid != 0){
			costumeInventory[GetCostumeIdxById(costumeid, heroid)].heroequipping = heroinvid;
		}

		characterInventory[GetCharIdxByInvenId(heroinvid)].costumeid = costumeid;
	}
}
