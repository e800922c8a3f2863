// Stand-in game server: heroes, teams, power-up, rank-up, transcend, costumes, items, equipment, selling, gacha and selectors.

using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	static class ApiHeroes
	{
		static Hero HeroBy(Account a, int inv) => a.heroes.FirstOrDefault(h => h.inv == inv);
		static string Base(string code) => code.Length > 3 ? code.Substring(0, code.Length - 3) : code;

		[Api("/player/hero/getheroes.php")]
		static JsonNode GetHeroes(Req r) => Req.Ok(new JsonObject { ["chars"] = State.Heroes(r.A) });

		[Api("/player/hero/viewlist.php")]
		static JsonNode ViewHeroes(Req r)
		{
			foreach (var h in r.A.heroes) h.isnew = 0;
			return Req.Ok();
		}

		[Api("/player/item/viewlist.php")]
		static JsonNode ViewItems(Req r)
		{
			foreach (var i in r.A.items) i.isnew = 0;
			return Req.Ok();
		}

		[Api("/player/hero/getheroescodex.php")]
		static JsonNode Codex(Req r) => Req.Ok(new JsonArray(r.A.codex.OrderBy(c => c, StringComparer.Ordinal).Select(c => (JsonNode)c).ToArray()));

		static int TeamIndex(string team) => team == "dg" ? 3 : team == "pvp" ? 4 : Math.Max(1, Math.Min(3, GameData.Int(team))) - 1;

		[Api("/player/hero/setteam.php")]
		static JsonNode SetTeam(Req r)
		{
			var a = r.A;
			int t = TeamIndex(r["team"]);
			int pos = r.Int("teamposition");
			var h = HeroBy(a, r.Int("inventoryid"));
			if (h == null) return Req.Ok();
			if (pos <= 0) { h.team[t] = 0; return Req.Ok(); }
			pos = Math.Min(3, pos);
			// Another copy of the same hero (same base code) already in this team, not at this slot.
			if (a.heroes.Any(o => o != h && o.team[t] > 0 && o.team[t] != pos && Base(o.code) == Base(h.code))) return Req.Err(131);
			foreach (var o in a.heroes.Where(o => o != h && o.team[t] == pos)) o.team[t] = 0;
			h.team[t] = pos;
			return Req.Ok();
		}

		[Api("/player/hero/removeteam.php")]
		static JsonNode RemoveTeam(Req r)
		{
			var h = HeroBy(r.A, r.Int("inventoryid", -1));
			if (h != null) for (int t = 0; t < 5; t++) h.team[t] = 0;
			return Req.Ok();
		}

		[Api("/player/hero/setleader.php")]
		static JsonNode SetLeader(Req r)
		{
			var h = HeroBy(r.A, r.Int("inventoryid"));
			if (h == null) return Req.Err(121);
			r.A.leaderid = h.inv;
			return Req.Ok();
		}

		[Api("/player/hero/poweruphero.php")]
		static JsonNode PowerUp(Req r)
		{
			var a = r.A;
			var s = r.S;
			var main = HeroBy(a, r.Int("mainheroinvid"));
			if (main == null) return Req.Err(121);
			var fodder = Enumerable.Range(1, 5).Select(i => HeroBy(a, r.Int("hero" + i + "invid", -1)))
				.Where(h => h != null && h != main).Distinct().ToList();
			if (fodder.Count == 0) return Req.Err(131);
			var md = r.D.Hero(main.code);
			int cost = fodder.Count * State.FusionCost[State.Idx(md)];
			if (a.gundu < cost) return Req.Err(111);
			int gain = fodder.Sum(f => f.code == "P5_01_01" ? 500 : State.FodderValue[State.Idx(r.D.Hero(f.code))]);
			a.gundu -= cost;
			main.plusexp = Math.Min(main.plusexp + gain, State.PlusExpCap[State.Idx(md)]);
			foreach (var f in fodder) s.RemoveHero(a, f);
			s.Count(a, "POWERUP");
			return Req.Ok(new JsonObject { ["heroplusexp"] = main.plusexp, ["gundu"] = a.gundu });
		}

		[Api("/player/hero/evolvehero.php")]
		static JsonNode Evolve(Req r)
		{
			var a = r.A;
			var s = r.S;
			var h = HeroBy(a, r.Int("heroinvid"));
			if (h == null) return Req.Err(121);
			var d = r.D.Hero(h.code);
			int star = d?.star ?? (h.code[h.code.Length - 1] - '0');
			string next = h.code.Substring(0, h.code.Length - 1) + (char)('0' + star + 1);
			if (star >= 3 || r.D.Hero(next) == null) return Req.Err(151);
			int i = Math.Min(State.EvolveGundu.Length - 1, State.Idx(d));
			string element = "EL_0" + ((d?.tipe ?? 0) + 1);
			// HeroRankUpControl's codes: 161 marbles short, 171 elements short.
			if (a.gundu < State.EvolveGundu[i]) return Req.Err(161);
			if (s.ItemCount(a, element) < State.EvolveElements[i]) return Req.Err(171);
			a.gundu -= State.EvolveGundu[i];
			s.TakeItem(a, element, State.EvolveElements[i]);
			h.code = next;
			h.exp = 0;
			h.plusexp = 0;
			a.codex.Add(next);
			return Req.Ok(new JsonObject { ["heroid"] = h.code });
		}

		[Api("/player/hero/transcendhero.php")]
		static JsonNode Transcend(Req r)
		{
			var a = r.A;
			var main = HeroBy(a, r.Int("hero1invid"));
			var fodder = HeroBy(a, r.Int("hero2invid"));
			if (main == null || fodder == null || main == fodder || Base(main.code) != Base(fodder.code)) return Req.Err(121);
			var d = r.D.Hero(main.code);
			int star = d?.star ?? 1;
			if (main.transcend >= star) return Req.Err(131);
			r.D.TranscendCost.TryGetValue((d?.rarity ?? 0, main.transcend + 1), out int price);
			if (a.gundu < price) return Req.Err(141);
			a.gundu -= price;
			main.transcend++;
			r.S.RemoveHero(a, fodder);
			return Req.Ok(new JsonObject { ["transcendstat"] = main.transcend });
		}

		// ---- costumes ----

		[Api("/player/hero/costume/getcostumes.php")]
		static JsonNode GetCostumes(Req r) => Req.Ok(new JsonObject { ["costumes"] = State.Costumes(r.A) });

		[Api("/player/hero/costume/equipcostume.php")]
		static JsonNode EquipCostume(Req r)
		{
			var a = r.A;
			var h = HeroBy(a, r.Int("heroinventoryid"));
			int id = r.Int("costumeid");
			string code = r["heroid"];
			if (h == null) return Req.Err(121);
			var row = a.costumes.FirstOrDefault(c => c.hero == code && c.id == id);
			if (id != 0 && row == null) return Req.Err(131);
			foreach (var c in a.costumes.Where(c => c.heroinv == h.inv)) c.heroinv = 0;
			if (row != null)
			{
				var other = HeroBy(a, row.heroinv);
				if (other != null) other.costume = 0;
				row.heroinv = h.inv;
			}
			h.costume = id;
			return Req.Ok();
		}

		// ---- items ----

		[Api("/player/item/getitems.php")]
		static JsonNode GetItems(Req r) => Req.Ok(new JsonObject { ["items"] = State.Items(r.A) });

		[Api("/player/item/setequipitem.php")]
		static JsonNode Equip(Req r)
		{
			var a = r.A;
			var h = HeroBy(a, r.Int("inventoryidhero"));
			var item = a.items.FirstOrDefault(i => i.inv == r.Int("inventoryiditem"));
			if (h == null || item == null) return Req.Err(121);
			int slot = r.Int("equipslot");
			foreach (var o in a.items.Where(o => o != item && o.hero == h.inv && o.slot == slot)) { o.hero = 0; o.slot = 0; }
			item.hero = h.inv;
			item.slot = slot;
			return Req.Ok();
		}

		[Api("/player/item/unequipitem.php")]
		static JsonNode Unequip(Req r)
		{
			var item = r.A.items.FirstOrDefault(i => i.inv == r.Int("inventoryiditem"));
			if (item == null) return Req.Err(121);
			item.hero = 0;
			item.slot = 0;
			return Req.Ok();
		}

		[Api("/player/sell/dosell.php")]
		static JsonNode Sell(Req r)
		{
			var a = r.A;
			int inv = r.Int("inventoryid");
			if (r.Int("selltype") == 0)
			{
				var h = HeroBy(a, inv);
				if (h == null) return Req.Err(121);
				if (a.heroes.Count <= 1 || h.inv == a.leaderid) return Req.Err(131);
				int price = State.FodderValue[State.Idx(r.D.Hero(h.code))];
				r.S.RemoveHero(a, h);
				a.gundu += price;
				return Req.Ok(new JsonObject { ["gundu"] = price });
			}
			var item = a.items.FirstOrDefault(i => i.inv == inv);
			if (item == null) return Req.Err(121);
			int amount = Math.Max(1, Math.Min(item.amount, r.Int("amount", 1)));
			int each = (int)Math.Ceiling((r.D.Item(item.code)?.value ?? 0) / 4f);
			item.amount -= amount;
			if (item.amount <= 0) a.items.Remove(item);
			a.gundu += each * amount;
			return Req.Ok(new JsonObject { ["gundu"] = each * amount });
		}

		// ---- gacha and selectors ----

		public const int GachaKoko = 50;

		[Api("/player/gacha/dogacha.php")]
		static JsonNode Gacha(Req r)
		{
			var a = r.A;
			var s = r.S;
			if (a.koko < GachaKoko) return Req.Err(141);
			if (s.HeroSlotsFull(a)) return Req.Err(151);
			a.koko -= GachaKoko;
			string code = s.DrawHero(r.Int("gachacategory"));
			s.AddHero(a, code);
			s.Count(a, "GACHA");
			s.Count(a, "HEROES", 0);
			return Req.Ok(code + ";");
		}

		/// What a selector of that selectorlist index offers: hero codes, or "itemcode;count".
		static System.Collections.Generic.List<string> SelectorList(GameData d, int type)
		{
			if (type < 0 || type >= d.Gacha.Count) return new System.Collections.Generic.List<string>();
			var g = d.Gacha[type];
			return g.heroes.Count > 0 ? g.heroes : g.items;
		}

		[Api("/player/selector/getselector.php")]
		static JsonNode GetSelector(Req r) => Req.Ok(new JsonArray(SelectorList(r.D, r.Int("selectortype")).Select(c => (JsonNode)c).ToArray()));

		[Api("/player/selector/pickselector.php")]
		static JsonNode PickSelector(Req r)
		{
			var a = r.A;
			var s = r.S;
			var list = SelectorList(r.D, r.Int("selectortype"));
			int pick = r.Int("picknum", -1);
			if (pick < 0 || pick >= list.Count) return Req.Err(121);
			var mail = a.mails.FirstOrDefault(m => m.id == r["mailid"] && m.code == "SELECTOR");
			if (mail == null) return Req.Err(121);
			string[] p = list[pick].Split(';');
			string got = s.Grant(a, p[0], p.Length > 1 ? GameData.Int(p[1]) : 1, out int amount, out int error);
			if (got == null) return Req.Err(error);
			if (mail != null) a.mails.Remove(mail);
			return Req.Ok(new JsonObject { ["code"] = got, ["amount"] = amount });
		}
	}
}
