// Stand-in game server: the in-memory state of every account and the rules that change it.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Hero
	{
		public int inv, exp, plusexp, transcend, costume, isnew = 1;
		public string code;
		public int[] skill = new int[4];
		// team positions 1..3, index 0..4 = team 1, 2, 3, dg, pvp; 0 = not in that team
		public int[] team = new int[5];
	}

	public class ItemRow { public int inv, amount, plusexp, hero, slot, isnew = 1; public string code; }
	public class CostumeRow { public string hero; public int id, heroinv; }
	public class Stars { public int s1, s2, s3; }
	public class Progress { public int progress, isdone, claimed; }
	public class Mail { public string id, title, message, code; public int amount; }
	public class ShopOffer { public int slot, bought, gundu, koko, pvp, fp; public string code; }

	public class Account
	{
		public string userid, secret, username = "", googleid = "", facebookid = "", eeid = "", mmogid = "", notifid = "";
		public int playerexp, koko = 5000, gundu = 100000, friendpt = 500, pvppt = 0, kokobought;
		public int stamina = 10, maxstamina = 10, pvpstamina = 5, pvpmaxstamina = 5;
		public DateTime staminaTs, pvpStaminaTs;
		public int maxcharslot = 100, maxitemslot = 50, tutorialidx, leaderid, ratestatus;
		public int checkinCount; public DateTime? lastCheckin;
		public int nextInv = 1, nextMail = 1;
		public List<Hero> heroes = new List<Hero>();
		public List<ItemRow> items = new List<ItemRow>();
		public List<CostumeRow> costumes = new List<CostumeRow>();
		public List<Stars> tutorialStars = new List<Stars>(), stars = new List<Stars>();
		public HashSet<string> codex = new HashSet<string>();
		public Dictionary<int, Progress> quests = new Dictionary<int, Progress>();
		public DateTime questDay;
		public Dictionary<int, Progress> achievements = new Dictionary<int, Progress>();
		public List<ShopOffer> itemShop = new List<ShopOffer>(), heroShop = new List<ShopOffer>();
		public DateTime itemShopAt, heroShopAt;
		public int itemShopRefreshes, heroShopRefreshes;
		public Dictionary<int, DateTime> adReadyAt = new Dictionary<int, DateTime>();
		public int dungeonParts, dungeonPending; public DateTime dungeonDay;
		public int pvpPoints, pvpWin, pvpLose, pvpRewardClaimed;
		public Opponent pendingOpponent;
		public Dictionary<string, int> packLog = new Dictionary<string, int>();
		public List<Mail> mails = new List<Mail>();
		public Dictionary<string, DateTime> allyReadyAt = new Dictionary<string, DateTime>();
		public (int world, int stage) pendingStage = (-1, -1);
		public int pendingTeam;
		public bool extraReady;
		public HashSet<string> friends = new HashSet<string>();
	}

	public class Opponent { public string userid, username; public int points, playerexp; public List<Hero> heroes = new List<Hero>(); }

	public class State
	{
		public readonly GameData Data;
		public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
		public Account Last;
		/// Portal (8e) accounts: username -> (password, email).
		public readonly Dictionary<string, (string password, string email)> Portal = new Dictionary<string, (string, string)>();
		public readonly Random Rng = new Random(7);
		/// Added to the clock, so a test can move the server's time on.
		public TimeSpan Offset;
		/// Seconds since the start on the host's clock (its virtual time, which `wait` runs on), set by the host.
		public Func<double> Clock = () => 0;
		readonly DateTime start = DateTime.UtcNow;
		public DateTime Now => start + Offset + TimeSpan.FromSeconds(Clock());

		// The client's own tables (ExpTable, HeroPowerUpControl, HeroRankUpControl).
		public static readonly int[] PlayerTable = {
			0, 75, 170, 285, 420, 575, 755, 960, 1190, 1450, 1770, 2165, 2640, 3200, 3845, 4590,
			5450, 6430, 7535, 8765, 10175, 11780, 13585, 15595, 17810, 20245, 22915, 25825, 28980, 32380, 36320,
			40815, 45870, 51490, 57675, 64440, 71800, 79760, 88325, 97495, 108285, 120710, 134775, 150485, 167840, 186855,
			207545, 229915, 253970, 279710, 310310, 345785, 386140, 431380, 481505, 536530, 596470, 661330, 731115, 805825, 895115,
			999000, 1117485, 1250575, 1398270, 1560585, 1737535, 1929125, 2135360, 2356240 };
		public static readonly int[] HeroExpCap = { 8265, 30365, 146835 };
		public static readonly int[] PlusExpCap = { 500, 700, 1000, 2500, 700, 1000, 2500, 3500, 2500, 3500, 6125, 12250 };
		public static readonly int[] FodderValue = { 100, 140, 200, 500, 140, 200, 500, 660, 500, 700, 1225, 2000 };
		public static readonly int[] FusionCost = { 1500, 1750, 2250, 2500, 3000, 3500, 4000, 4500, 5000, 6000, 7500, 8000 };
		public static readonly int[] EvolveGundu = { 10000, 20000, 30000, 30000, 20000, 40000, 60000, 60000 };
		public static readonly int[] EvolveElements = { 6, 8, 15, 17, 9, 15, 20, 22 };

		public List<Opponent> Bots;
		/// Store transaction ids already credited.
		public readonly HashSet<string> Receipts = new HashSet<string>();
		DateTime seasonEnd;

		public State(GameData data) { Data = data; seasonEnd = Now.AddDays(7); }

		/// The PvP season ends each 7 days; a new season lets every account claim its reward again.
		public DateTime SeasonEnd
		{
			get
			{
				if (Now < seasonEnd) return seasonEnd;
				while (Now >= seasonEnd) seasonEnd = seasonEnd.AddDays(7);
				foreach (var a in Accounts.Values) a.pvpRewardClaimed = 0;
				return seasonEnd;
			}
		}

		public Account Get(string userid)
		{
			if (string.IsNullOrEmpty(userid)) return Last ?? Create(null);
			if (!Accounts.TryGetValue(userid, out var a)) a = Create(userid);
			Last = a;
			return a;
		}

		/// A new account in the first-login state: H00_01 the leader (team 1 slot 1), the guest
		/// H06_01 at inventory id 1 (team 1 slot 3) that the tutorial removes, and at inventory
		/// id 2 the hero the power-up tutorial feeds to the leader; the team tutorial fills slot 2.
		public Account Create(string userid)
		{
			if (userid == null) { int n = 100001 + Accounts.Count; while (Accounts.ContainsKey(n.ToString())) n++; userid = n.ToString(); }
			var a = new Account { userid = userid, secret = Guid.NewGuid().ToString("N"), username = "Player" + userid };
			a.staminaTs = a.pvpStaminaTs = a.questDay = a.dungeonDay = Now;
			if (Data.Hero("H06_01") != null) { var g = AddHero(a, "H06_01"); g.team[0] = 3; }
			else a.nextInv = 2;
			AddHero(a, "H00_01");
			var leader = AddHero(a, "H00_01");
			leader.team[0] = 1;
			a.leaderid = leader.inv;
			foreach (var h in a.heroes) h.isnew = 0;
			foreach (var bot in ApiBattle.Bots(this)) a.friends.Add(bot.userid);
			AddMail(a, "Welcome", "KOKO", 100);
			AddMail(a, "Welcome", "SELECTOR", 0);
			Accounts[userid] = a;
			Last = a;
			return a;
		}

		public Hero AddHero(Account a, string code)
		{
			var h = new Hero { inv = a.nextInv++, code = code };
			a.heroes.Add(h);
			a.codex.Add(code);
			return h;
		}

		static bool Stacks(ItemDef d) => d == null || d.type == "MAT" || d.type == "ELEMENT" || d.type == "SKILLUP";

		public void AddItem(Account a, string code, int amount)
		{
			var d = Data.Item(code);
			if (Stacks(d))
			{
				var row = a.items.FirstOrDefault(i => i.code == code);
				if (row != null) { row.amount += amount; row.isnew = 1; return; }
				a.items.Add(new ItemRow { inv = a.nextInv++, code = code, amount = amount });
				return;
			}
			for (int n = 0; n < amount; n++) a.items.Add(new ItemRow { inv = a.nextInv++, code = code, amount = 1 });
		}

		public int ItemCount(Account a, string code) => a.items.Where(i => i.code == code).Sum(i => i.amount);

		public void TakeItem(Account a, string code, int amount)
		{
			foreach (var row in a.items.Where(i => i.code == code).ToList())
			{
				int take = Math.Min(amount, row.amount);
				row.amount -= take;
				amount -= take;
				if (row.amount <= 0) a.items.Remove(row);
				if (amount <= 0) break;
			}
		}

		public void RemoveHero(Account a, Hero h)
		{
			a.heroes.Remove(h);
			foreach (var i in a.items.Where(i => i.hero == h.inv)) { i.hero = 0; i.slot = 0; }
			foreach (var c in a.costumes.Where(c => c.heroinv == h.inv)) c.heroinv = 0;
			if (a.leaderid == h.inv) a.leaderid = a.heroes.Count > 0 ? a.heroes[0].inv : 0;
		}

		public bool HeroSlotsFull(Account a, int adding = 1) => a.heroes.Count + adding > a.maxcharslot;
		public bool ItemSlotsFull(Account a, int adding = 1) => a.items.Count + adding > a.maxitemslot;

		public static int Idx(HeroDef d) => d == null ? 0 : d.rarity + (Math.Max(1, Math.Min(3, d.star)) - 1) * 4;

		public static int PlayerLevel(int exp)
		{
			for (int i = 0; i < PlayerTable.Length; i++) if (exp < PlayerTable[i]) return i;
			return PlayerTable.Length;
		}

		public void GiveHeroExp(Hero h, int exp)
		{
			var d = Data.Hero(h.code);
			int star = d == null ? 1 : Math.Max(1, Math.Min(3, d.star));
			h.exp = Math.Min(h.exp + exp, HeroExpCap[star - 1]);
		}

		/// Adds player exp; on each level gained: 5 koko, max stamina +1 and stamina refilled.
		public JsonObject GivePlayerExp(Account a, int exp)
		{
			int before = PlayerLevel(a.playerexp);
			a.playerexp += exp;
			int after = PlayerLevel(a.playerexp);
			if (after <= before) return null;
			Regen(a);
			int koko = 5 * (after - before);
			a.koko += koko;
			a.maxstamina += after - before;
			int refill = Math.Max(0, a.maxstamina - a.stamina);
			a.stamina += refill;
			a.staminaTs = Now;
			return new JsonObject { ["levelup"] = 1, ["koko"] = koko, ["stamina"] = refill, ["heroslot"] = 0, ["itemslot"] = 0, ["unlock"] = "" };
		}

		/// Stamina +1 each 300 s and PvP stamina +1 each 1800 s while below the maximum.
		public void Regen(Account a)
		{
			RegenOne(ref a.stamina, a.maxstamina, ref a.staminaTs, 300);
			RegenOne(ref a.pvpstamina, a.pvpmaxstamina, ref a.pvpStaminaTs, 1800);
		}

		void RegenOne(ref int value, int max, ref DateTime ts, int period)
		{
			var now = Now;
			if (value >= max) { ts = now; return; }
			int ticks = (int)((now - ts).TotalSeconds / period);
			if (ticks <= 0) return;
			value = Math.Min(max, value + ticks);
			ts = value >= max ? now : ts.AddSeconds(ticks * period);
		}

		public void SpendStamina(Account a, int n)
		{
			Regen(a);
			if (a.stamina >= a.maxstamina) a.staminaTs = Now;
			a.stamina -= n;
		}

		public void SpendPvpStamina(Account a)
		{
			Regen(a);
			if (a.pvpstamina >= a.pvpmaxstamina) a.pvpStaminaTs = Now;
			a.pvpstamina -= 1;
		}

		// ---- daily quests and achievements ----

		/// Daily quests reset each 24 h from the account's quest day.
		public void QuestDay(Account a)
		{
			var now = Now;
			if ((now - a.questDay).TotalSeconds < 86400) return;
			while ((now - a.questDay).TotalSeconds >= 86400) a.questDay = a.questDay.AddDays(1);
			a.quests.Clear();
		}

		/// Progress on the daily quest and achievements whose name is `what` (the quest.xml and
		/// achievement.xml names: CLEARSTAGE, GACHA, POWERUP, PVP, PVPWIN, HEROES).
		public void Count(Account a, string what, int n = 1)
		{
			QuestDay(a);
			var all = Data.Quests.Count > 4 ? Data.Quests[4] : null;
			foreach (var q in Data.Quests)
			{
				if (q == all || q.name != what) continue;
				var p = Quest(a, q.id);
				if (p.isdone == 1) continue;
				p.progress = Math.Min(q.requirement, p.progress + n);
				if (p.progress >= q.requirement)
				{
					p.isdone = 1;
					if (all != null) { var pa = Quest(a, all.id); pa.progress = Math.Min(all.requirement, pa.progress + 1); if (pa.progress >= all.requirement) pa.isdone = 1; }
				}
			}
			foreach (var d in Data.Achievements)
			{
				if (d.name != what) continue;
				var p = Achievement(a, d.id);
				if (p.isdone == 1) continue;
				p.progress = what == "HEROES" ? a.heroes.Count : Math.Min(d.requirement, p.progress + n);
				if (p.progress >= d.requirement) { p.progress = d.requirement; p.isdone = 1; }
			}
		}

		public Progress Quest(Account a, int id)
		{
			if (!a.quests.TryGetValue(id, out var p)) a.quests[id] = p = new Progress();
			return p;
		}

		public Progress Achievement(Account a, int id)
		{
			if (!a.achievements.TryGetValue(id, out var p)) a.achievements[id] = p = new Progress();
			return p;
		}

		// ---- gacha and rewards ----

		public string DrawHero(int category)
		{
			var pool = category >= 0 && category < Data.Gacha.Count ? Data.Gacha[category].heroes : null;
			if (pool == null || pool.Count == 0) pool = Data.Gacha.SelectMany(g => g.heroes).ToList();
			if (pool.Count == 0) pool = Data.Heroes.Keys.Where(k => k.EndsWith("_01")).ToList();
			return pool[Rng.Next(pool.Count)];
		}

		/// An item draw: "itemcode;count" from the list's items (IGACHA with 0 is list 3).
		public string DrawItem(int category)
		{
			var pool = category >= 0 && category < Data.Gacha.Count ? Data.Gacha[category].items : null;
			if (pool == null || pool.Count == 0) pool = Data.Gacha.SelectMany(g => g.items).ToList();
			if (pool.Count == 0) pool = Data.Items.Keys.Select(k => k + ";1").ToList();
			return pool[Rng.Next(pool.Count)];
		}

		public void AddMail(Account a, string title, string code, int amount, string message = "")
		{
			a.mails.Add(new Mail { id = (a.nextMail++).ToString(), title = title, message = message, code = code, amount = amount });
		}

		/// Grants a reward keyword or a hero/item code; returns the code actually granted (a drawn
		/// hero for HGACHA, "item" for IGACHA) or null when the slots can't hold it.
		public string Grant(Account a, string code, int amount, out int granted, out int error)
		{
			granted = amount; error = 0;
			string up = code.ToUpperInvariant();
			if (up.Contains("KOKO") || up.Contains("COCO")) { a.koko += amount; return "KOKO"; }
			if (up.Contains("GUNDU") || up.Contains("MARBLE") || up.Contains("CASH")) { a.gundu += amount; return "GUNDU"; }
			if (up.Contains("ENERGY") || up.Contains("STAMINA")) { Regen(a); a.stamina += amount; return "STAMINA"; }
			if (up.Contains("HEROSLOT")) { a.maxcharslot += amount; return "HEROSLOT"; }
			if (up.Contains("ITEMSLOT")) { a.maxitemslot += amount; return "ITEMSLOT"; }
			if (up.Contains("FRIENDPT")) { a.friendpt += amount; return "FRIENDPT"; }
			if (up.Contains("PVPPT")) { a.pvppt += amount; return "PVPPT"; }
			if (up.StartsWith("COSTUME_"))
			{
				string hero = code.Substring(8);
				if (!Data.Costumes.TryGetValue(hero, out var ids) || !ids.Contains(amount)) { error = 121; return null; }
				if (!a.costumes.Any(c => c.hero == hero && c.id == amount)) a.costumes.Add(new CostumeRow { hero = hero, id = amount });
				return code;
			}
			if (up == "HGACHA")
			{
				if (HeroSlotsFull(a)) { error = 141; return null; }
				string h = DrawHero(amount); AddHero(a, h); granted = 1; return h;
			}
			if (up == "IGACHA")
			{
				string[] it = DrawItem(amount == 0 ? 3 : amount).Split(';');
				granted = it.Length > 1 ? GameData.Int(it[1]) : 1;
				if (ItemSlotsFull(a)) { error = 151; return null; }
				AddItem(a, it[0], granted); return it[0];
			}
			if (Data.Hero(code) != null)
			{
				if (HeroSlotsFull(a, amount)) { error = 141; return null; }
				for (int i = 0; i < Math.Max(1, amount); i++) AddHero(a, code);
				Count(a, "HEROES", 0);
				return code;
			}
			if (Data.Item(code) != null)
			{
				if (ItemSlotsFull(a)) { error = 151; return null; }
				AddItem(a, code, Math.Max(1, amount)); return code;
			}
			error = 121;
			return null;
		}

		// ---- shops ----

		public void RollHeroShop(Account a, bool guarantee)
		{
			a.heroShop.Clear();
			var pool = Data.Heroes.Values.Where(h => h.star == 1 && h.code != "H06_01").ToList();
			if (pool.Count == 0) pool = Data.Heroes.Values.ToList();
			for (int slot = 1; slot <= 4; slot++)
			{
				var h = pool[Rng.Next(pool.Count)];
				if (guarantee && slot == 4) h = pool.OrderByDescending(p => p.rarity).First();
				bool fp = slot == 1 || slot == 3;
				a.heroShop.Add(new ShopOffer { slot = slot, code = h.code, gundu = 0, koko = fp ? 0 : 50 * (h.rarity + 1), fp = fp ? 100 * (h.rarity + 1) : 0 });
			}
			a.heroShopAt = Now;
		}

		public void RollItemShop(Account a)
		{
			a.itemShop.Clear();
			var pool = Data.Items.Values.ToList();
			for (int slot = 1; slot <= 6 && pool.Count > 0; slot++)
			{
				var d = pool[Rng.Next(pool.Count)];
				bool koko = slot % 3 == 0;
				int gundu = Math.Max(100, (int)d.value * 2 + 500 * (d.rarity + 1));
				a.itemShop.Add(new ShopOffer { slot = slot, code = d.code, gundu = koko ? 0 : gundu, koko = koko ? 10 * (d.rarity + 1) : 0 });
			}
			a.itemShopAt = Now;
		}

		/// Seconds until the shop's 24 h rotation; rolls it again once that has passed.
		public int ShopLeft(Account a, bool hero)
		{
			var at = hero ? a.heroShopAt : a.itemShopAt;
			var list = hero ? a.heroShop : a.itemShop;
			if (list.Count == 0 || (Now - at).TotalSeconds >= 86400)
			{
				if (hero) RollHeroShop(a, false); else RollItemShop(a);
				at = Now;
			}
			return Math.Max(1, 86400 - (int)(Now - at).TotalSeconds);
		}

		// ---- JSON of the state ----

		public static JsonObject HeroJson(Hero h) => new JsonObject
		{
			["heroid"] = h.code, ["inventoryid"] = h.inv,
			["teamposition1"] = h.team[0], ["teamposition2"] = h.team[1], ["teamposition3"] = h.team[2],
			["teampositiondg"] = h.team[3], ["teampositionpvp"] = h.team[4],
			["heroexp"] = h.exp, ["heroplusexp"] = h.plusexp, ["transcendstat"] = h.transcend, ["costumeid"] = h.costume,
			["skilllv1"] = h.skill[0], ["skilllv2"] = h.skill[1], ["skilllv3"] = h.skill[2], ["skilllv4"] = h.skill[3],
			["isnew"] = h.isnew,
		};

		public static JsonArray Heroes(Account a) => new JsonArray(a.heroes.Select(h => (JsonNode)HeroJson(h)).ToArray());

		public static JsonArray Items(Account a) => new JsonArray(a.items.Select(i => (JsonNode)new JsonObject
		{
			["itemid"] = i.code, ["amount"] = i.amount, ["isnew"] = i.isnew, ["inventoryid"] = i.inv,
			["itemplusexp"] = i.plusexp, ["equippedonhero"] = i.hero, ["equipslot"] = i.slot,
		}).ToArray());

		public static JsonArray Costumes(Account a) => new JsonArray(a.costumes.Select(c => (JsonNode)new JsonObject
		{
			["heroid"] = c.hero, ["costumeid"] = c.id, ["heroinventoryid"] = c.heroinv,
		}).ToArray());
	}
}
