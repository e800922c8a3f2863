// Stand-in game server: hero shop, item shop, premium shop and purchases, slots, rewarded ads, PvP shop, daily quests and achievements.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	static class ApiShop
	{
		// ---- hero shop: 4 offers, slots 1 and 3 for friend points, 2 and 4 for koko; 24 h rotation ----

		static JsonNode HeroShopReply(Req r)
		{
			var a = r.A;
			int left = r.S.ShopLeft(a, true);
			var o = Req.Ok(new JsonArray(a.heroShop.Select(x => (JsonNode)new JsonObject
			{
				["slot"] = x.slot, ["heroid"] = x.code, ["bought"] = x.bought, ["gunduprice"] = x.gundu, ["kokoprice"] = x.koko, ["fpprice"] = x.fp,
			}).ToArray()));
			o["lastheroshoprefresh"] = left;
			o["herorefreshcount"] = a.heroShopRefreshes;
			return o;
		}

		[Api("/player/shop/getheroshop.php")]
		static JsonNode GetHeroShop(Req r) => HeroShopReply(r);

		static JsonNode BuyHeroOffer(Req r, ShopOffer x, bool free)
		{
			var a = r.A;
			var s = r.S;
			if (x == null) return Req.Err(121);
			if (x.bought == 1) return Req.Err(161);
			if (s.HeroSlotsFull(a)) return Req.Err(151);
			if (!free)
			{
				if (a.friendpt < x.fp || a.koko < x.koko || a.gundu < x.gundu) return Req.Err(131);
				a.friendpt -= x.fp; a.koko -= x.koko; a.gundu -= x.gundu;
			}
			x.bought = 1;
			s.AddHero(a, x.code);
			s.Count(a, "HEROES", 0);
			return Req.Ok(x.code);
		}

		[Api("/player/shop/buyheroshop.php")]
		static JsonNode BuyHeroShop(Req r)
		{
			r.S.ShopLeft(r.A, true);
			return BuyHeroOffer(r, r.A.heroShop.FirstOrDefault(x => x.slot == r.Int("slot")), false);
		}

		/// The tutorial's purchase (tutorial index 2): the first offer, free.
		[Api("/player/shop/buyheroshoptutorial.php")]
		static JsonNode BuyHeroShopTutorial(Req r)
		{
			r.S.ShopLeft(r.A, true);
			return BuyHeroOffer(r, r.A.heroShop.FirstOrDefault(), r.A.tutorialidx <= 2);
		}

		public const int HeroShopRefreshKoko = 10;

		[Api("/player/shop/setheroshop.php")]
		static JsonNode RefreshHeroShop(Req r)
		{
			var a = r.A;
			if (a.koko < HeroShopRefreshKoko) return Req.Err(111);
			a.koko -= HeroShopRefreshKoko;
			a.heroShopRefreshes++;
			bool guarantee = a.heroShopRefreshes >= 30;
			if (guarantee) a.heroShopRefreshes = 0;
			r.S.RollHeroShop(a, guarantee);
			return HeroShopReply(r);
		}

		// ---- item shop: 6 offers for gundu or koko; 24 h rotation; refresh (count+1)*25 koko ----

		[Api("/player/shop/getshop.php")]
		static JsonNode GetShop(Req r)
		{
			var a = r.A;
			int left = r.S.ShopLeft(a, false);
			var o = Req.Ok(new JsonArray(a.itemShop.Select(x => (JsonNode)new JsonObject
			{
				["slot"] = x.slot, ["itemid"] = x.code, ["bought"] = x.bought, ["gunduprice"] = x.gundu, ["kokoprice"] = x.koko,
				["pvpptprice"] = x.pvp, ["friendptprice"] = x.fp,
			}).ToArray()));
			o["lastshoprefreshsec"] = left;
			o["shoprefreshcount"] = a.itemShopRefreshes;
			return o;
		}

		[Api("/player/shop/buyshop.php")]
		static JsonNode BuyShop(Req r)
		{
			var a = r.A;
			r.S.ShopLeft(a, false);
			var x = a.itemShop.FirstOrDefault(o => o.slot == r.Int("slot"));
			if (x == null || (r["itemid"] != "" && r["itemid"] != x.code)) return Req.Err(121);
			if (x.bought == 1) return Req.Err(121);
			if (r.S.ItemSlotsFull(a)) return Req.Err(141);
			if (a.gundu < x.gundu || a.koko < x.koko || a.pvppt < x.pvp || a.friendpt < x.fp) return Req.Err(131);
			a.gundu -= x.gundu; a.koko -= x.koko; a.pvppt -= x.pvp; a.friendpt -= x.fp;
			x.bought = 1;
			r.S.AddItem(a, x.code, 1);
			return Req.Ok(x.code);
		}

		[Api("/player/shop/setshop.php")]
		static JsonNode RefreshShop(Req r)
		{
			var a = r.A;
			int cost = (a.itemShopRefreshes + 1) * 25;
			if (a.koko < cost) return Req.Err(111);
			a.koko -= cost;
			a.itemShopRefreshes++;
			r.S.RollItemShop(a);
			return GetShop(r);
		}

		// ---- premium shop ----

		class Premium
		{
			public string code, sku = "";
			public int amount, gundu, koko, pvp, fp, discount, maxbuy;
			public (string code, int amount)[] contents;
		}

		static readonly Premium[] premium =
		{
			new Premium { code = "premiumkoko1", amount = 60, sku = "koko_60" },
			new Premium { code = "premiumkoko2", amount = 330, sku = "koko_330", discount = 10 },
			new Premium { code = "premiumkoko3", amount = 700, sku = "koko_700", discount = 20 },
			new Premium { code = "premiumgundu1", amount = 5000, koko = 10 },
			new Premium { code = "premiumgundu2", amount = 30000, koko = 50, discount = 20 },
			new Premium { code = "premiumgundu3", amount = 70000, koko = 100, discount = 40 },
			new Premium { code = "premiumenergy1", amount = 10, koko = 10 },
			new Premium { code = "premiumenergy2", amount = 10, fp = 100 },
			new Premium { code = "premiumenergy3", amount = 30, koko = 25 },
			new Premium { code = "premiumpack1", amount = 1, koko = 100, maxbuy = 1, contents = new[] { ("GUNDU", 20000), ("EL_01", 5), ("EL_02", 5), ("STAMINA", 10), ("COSTUME_H00", 1) } },
			new Premium { code = "premiumpack2", amount = 1, sku = "pack_starter", maxbuy = 1, contents = new[] { ("KOKO", 100), ("GUNDU", 50000), ("HGACHA", 0) } },
			new Premium { code = "premiumpack3", amount = 1, koko = 300, maxbuy = 3, contents = new[] { ("GUNDU", 50000), ("STAMINA", 30), ("IGACHA", 0) } },
		};

		static readonly int[] AdAmount = { 0, 500, 5, 4 };
		const int AdCooldown = 3600;

		static int AdLeft(State s, Account a, int type) => a.adReadyAt.TryGetValue(type, out var t) ? Math.Max(0, (int)(t - s.Now).TotalSeconds) : 0;

		[Api("/player/shop/getpremiumshop.php")]
		static JsonNode GetPremiumShop(Req r)
		{
			var a = r.A;
			var o = Req.Ok(new JsonArray(premium.Select(p => (JsonNode)new JsonObject
			{
				["code"] = p.code, ["amount"] = p.amount, ["gunduprice"] = p.gundu, ["kokoprice"] = p.koko, ["pvpptprice"] = p.pvp,
				["friendptprice"] = p.fp, ["discount"] = p.discount, ["realmoneyandroid"] = p.sku,
			}).ToArray()));
			o["lastgunduwatch"] = AdLeft(r.S, a, 1);
			o["lastkokowatch"] = AdLeft(r.S, a, 2);
			o["laststaminawatch"] = AdLeft(r.S, a, 3);
			return o;
		}

		static void Deliver(Req r, Account a, Premium p)
		{
			if (p.contents == null) { r.S.Grant(a, p.code, p.amount, out _, out _); return; }
			foreach (var (code, amount) in p.contents)
			{
				if (r.S.Grant(a, code, amount, out _, out _) == null) r.S.AddMail(a, p.code, code, amount);
			}
		}

		[Api("/player/shop/buypremiumshop.php")]
		static JsonNode BuyPremium(Req r)
		{
			var a = r.A;
			var p = premium.FirstOrDefault(x => x.code == r["code"]);
			if (p == null || p.sku != "") return Req.Err(111);
			a.packLog.TryGetValue(p.code, out int bought);
			if (p.maxbuy > 0 && bought >= p.maxbuy) return Req.Err(141);
			if (a.koko < p.koko || a.friendpt < p.fp || a.gundu < p.gundu || a.pvppt < p.pvp) return Req.Err(121);
			a.koko -= p.koko; a.friendpt -= p.fp; a.gundu -= p.gundu; a.pvppt -= p.pvp;
			a.packLog[p.code] = bought + 1;
			Deliver(r, a, p);
			return Req.Ok(new JsonObject { ["code"] = p.code, ["amount"] = p.amount });
		}

		/// A store purchase: the receipt must be the store's JSON naming the product; the product's
		/// koko (or pack) is credited once per transaction.
		[Api("/player/shop/checkreceipt.php")]
		static JsonNode CheckReceipt(Req r)
		{
			var a = r.A;
			var p = premium.FirstOrDefault(x => x.code == r["code"] && x.sku != "");
			if (p == null || r["receipt"] == "") return Req.Err(121);
			string tx;
			try
			{
				var rec = JsonNode.Parse(r["receipt"]) as JsonObject;
				tx = rec?["TransactionID"]?.ToString() ?? "";
			}
			catch (System.Text.Json.JsonException) { return Req.Err(121); }
			if (tx == "" || r.S.Receipts.Contains(tx)) return Req.Err(131);
			r.S.Receipts.Add(tx);
			a.packLog.TryGetValue(p.code, out int bought);
			a.packLog[p.code] = bought + 1;
			Deliver(r, a, p);
			a.kokobought++;
			return Req.Ok(new JsonObject { ["code"] = p.code });
		}

		[Api("/player/shop/checklog.php")]
		static JsonNode CheckLog(Req r)
		{
			var a = r.A;
			string code = r["code"] != "" ? r["code"] : r["keyword"];
			var p = premium.FirstOrDefault(x => x.code == code);
			a.packLog.TryGetValue(code, out int bought);
			return Req.Ok(new JsonObject { ["code"] = code, ["bought"] = bought, ["maxbuy"] = p == null ? 0 : p.maxbuy > 0 ? p.maxbuy : 999 });
		}

		public const int SlotKoko = 50, SlotMax = 300;

		[Api("/player/shop/buyslot.php")]
		static JsonNode BuySlot(Req r)
		{
			var a = r.A;
			bool hero = r.Int("slottype") == 0;
			if ((hero ? a.maxcharslot : a.maxitemslot) + 5 > SlotMax) return Req.Err(141);
			if (a.koko < SlotKoko) return Req.Err(121);
			a.koko -= SlotKoko;
			if (hero) a.maxcharslot += 5; else a.maxitemslot += 5;
			return Req.Ok(new JsonObject { ["maxcharslot"] = a.maxcharslot, ["maxitemslot"] = a.maxitemslot });
		}

		/// A rewarded video watched: 1 gundu, 2 koko, 3 stamina; then the kind cools down an hour.
		[Api("/player/watchedad.php")]
		static JsonNode WatchedAd(Req r)
		{
			var a = r.A;
			int type = r.Int("adtype");
			if (type < 1 || type > 3) return Req.Err(121);
			if (AdLeft(r.S, a, type) > 0) return Req.Err(131);
			int amount = AdAmount[type];
			r.S.Grant(a, type == 1 ? "GUNDU" : type == 2 ? "KOKO" : "STAMINA", amount, out _, out _);
			a.adReadyAt[type] = r.S.Now.AddSeconds(AdCooldown);
			return Req.Ok(amount + ":1;");
		}

		// ---- PvP shop: bought with PvP points; item gachas are drawn at once, hero gachas and selectors arrive as mail ----

		static readonly (string code, int amount, int price)[] pvpShop =
		{
			("HGACHA", 0, 100), ("HGACHA", 1, 300), ("IGACHA", 0, 50), ("SELECTOR", 0, 500), ("SELECTOR", 3, 150),
		};

		[Api("/player/shop/getpvpshop.php")]
		static JsonNode GetPvpShop(Req r) => Req.Ok(new JsonArray(pvpShop.Where(x => x.amount < Math.Max(1, r.D.Gacha.Count)).Select(x => (JsonNode)new JsonObject
		{
			["code"] = x.code, ["amount"] = x.amount, ["price"] = x.price,
		}).ToArray()));

		[Api("/player/shop/buypvpshop.php")]
		static JsonNode BuyPvpShop(Req r)
		{
			var a = r.A;
			var list = pvpShop.Where(x => x.amount < Math.Max(1, r.D.Gacha.Count)).ToList();
			int slot = r.Int("slot", -1);
			if (slot < 0 || slot >= list.Count) return Req.Err(151);
			var x = list[slot];
			if (a.pvppt < x.price) return Req.Err(121);
			if (x.code == "HGACHA" && r.S.HeroSlotsFull(a)) return Req.Err(141);
			if (x.code == "IGACHA" && r.S.ItemSlotsFull(a)) return Req.Err(141);
			a.pvppt -= x.price;
			if (x.code != "IGACHA") { r.S.AddMail(a, "PvP shop", x.code, x.amount); return Req.Ok(x.code + ";1"); }
			string got = r.S.Grant(a, x.code, x.amount, out int amount, out _);
			return Req.Ok(got + ";" + amount);
		}

		// ---- daily quests and achievements ----

		[Api("/player/dailyquest/getquestlist.php")]
		static JsonNode GetQuests(Req r)
		{
			var a = r.A;
			var s = r.S;
			s.QuestDay(a);
			return Req.Ok(new JsonObject
			{
				["completion"] = new JsonArray(r.D.Quests.Select(q => { var p = s.Quest(a, q.id); return (JsonNode)new JsonObject { ["questid"] = q.id, ["progress"] = p.progress, ["isdone"] = p.isdone, ["claimed"] = p.claimed }; }).ToArray()),
				["dayend"] = Math.Max(1, 86400 - (int)(s.Now - a.questDay).TotalSeconds),
			});
		}

		/// questid is the 1-based position in the quest list.
		[Api("/player/dailyquest/claimreward.php")]
		static JsonNode ClaimQuest(Req r)
		{
			var a = r.A;
			var s = r.S;
			s.QuestDay(a);
			int pos = r.Int("questid");
			if (pos < 1 || pos > r.D.Quests.Count) return Req.Err(121);
			var q = r.D.Quests[pos - 1];
			var p = s.Quest(a, q.id);
			if (p.isdone != 1) return Req.Err(131);
			if (p.claimed == 1) return Req.Err(141);
			if (q.koko == 0 && q.gundu == 0)
			{
				if (s.HeroSlotsFull(a)) return Req.Err(151);
				p.claimed = 1;
				string hero = s.DrawHero(0);
				s.AddHero(a, hero);
				return Req.Ok(hero + ";");
			}
			p.claimed = 1;
			a.koko += q.koko;
			a.gundu += q.gundu;
			return Req.Ok("ok");
		}

		[Api("/player/achievement/getachievementlist.php")]
		static JsonNode GetAchievements(Req r)
		{
			var a = r.A;
			var s = r.S;
			s.Count(a, "HEROES", 0);
			return Req.Ok(new JsonArray(r.D.Achievements.Select(d => { var p = s.Achievement(a, d.id); return (JsonNode)new JsonObject { ["achievementid"] = d.id, ["progress"] = p.progress, ["isdone"] = p.isdone, ["claimed"] = p.claimed }; }).ToArray()));
		}

		[Api("/player/achievement/claimreward.php")]
		static JsonNode ClaimAchievement(Req r)
		{
			var a = r.A;
			var d = r.D.Achievements.FirstOrDefault(x => x.id == r.Int("achievementid"));
			if (d == null) return Req.Err(121);
			var p = r.S.Achievement(a, d.id);
			if (p.isdone != 1) return Req.Err(131);
			if (p.claimed == 1) return Req.Err(141);
			p.claimed = 1;
			a.koko += d.koko;
			a.gundu += d.gundu;
			return Req.Ok(new JsonObject { ["koko"] = d.koko, ["gundu"] = d.gundu });
		}
	}
}
