// Stand-in game server: adventure stages, the special dungeon and PvP.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	static class ApiBattle
	{
		// ---- adventure ----

		static JsonArray StarList(List<Stars> l) => new JsonArray(l.Select(s => (JsonNode)new JsonObject { ["star1"] = s.s1, ["star2"] = s.s2, ["star3"] = s.s3 }).ToArray());

		[Api("/player/adventure/getstars.php")]
		static JsonNode GetStars(Req r) => Req.Ok(new JsonObject { ["tutorial"] = StarList(r.A.tutorialStars), ["adventure"] = StarList(r.A.stars) });

		[Api("/player/adventure/stagestart.php")]
		static JsonNode StageStart(Req r)
		{
			var a = r.A;
			var s = r.S;
			int world = r.Int("world"), stage = r.Int("stage");
			var def = r.D.Stage(world, stage);
			int cost = def?.energycost ?? (world <= 0 ? 0 : 5);
			if (a.stamina < cost) return Req.Err(131);
			if (a.heroes.Count >= a.maxcharslot) return Req.Err(141);
			if (a.items.Count >= a.maxitemslot) return Req.Err(151);
			s.SpendStamina(a, cost);
			a.pendingStage = (world, stage);
			a.pendingTeam = Math.Max(0, Math.Min(4, r.Int("currteam", 1) - 1));
			return Req.Ok(new JsonObject { ["stamina"] = a.stamina });
		}

		/// The team the clear counts for: the heroes at positions 1..3 of the team in play.
		static List<Hero> AliveHeroes(Account a, int team, int alive)
		{
			var list = new List<Hero>();
			for (int pos = 1; pos <= 3; pos++)
			{
				int bit = pos == 1 ? 4 : pos == 2 ? 2 : 1;
				if ((alive & bit) == 0) continue;
				var h = a.heroes.FirstOrDefault(x => x.team[team] == pos);
				if (h != null) list.Add(h);
			}
			return list;
		}

		/// Rolls the stage's loot: fl1/fl2 always drop, each "code;chance" of the other lists drops
		/// with that chance in percent; returns "code:qty;..." and grants them.
		static string RollDrops(Req r, Account a, StageDef def)
		{
			var drops = new List<string>();
			if (def == null) return "";
			foreach (var kv in def.loot)
			{
				foreach (string entry in kv.Value.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] p = entry.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
					if (p.Length == 0) continue;
					bool first = kv.Key == "fl1" || kv.Key == "fl2";
					int chance = first || p.Length < 2 ? 100 : GameData.Int(p[1]);
					if (r.S.Rng.Next(100) >= chance) continue;
					if (first) { drops.Add(p[0]); break; }
					drops.Add(p[0]);
				}
			}
			var granted = new List<string>();
			foreach (string code in drops)
			{
				if (r.D.Hero(code) != null) { if (r.S.HeroSlotsFull(a)) continue; r.S.AddHero(a, code); }
				else if (r.D.Item(code) != null) { if (r.S.ItemSlotsFull(a)) continue; r.S.AddItem(a, code, 1); }
				else continue;
				granted.Add(code + ":1");
			}
			return string.Join(";", granted);
		}

		[Api("/player/adventure/stagecleared.php")]
		static JsonNode StageCleared(Req r)
		{
			var a = r.A;
			var s = r.S;
			int world = r.Int("world"), stage = r.Int("stage"), alive = r.Int("heroalive");
			a.pendingStage = (-1, -1);
			// The client reports a lost dungeon battle here too: it ends the dungeon entry.
			a.dungeonPending = 0;
			if (alive == 0) return Req.Ok();
			a.extraReady = true;
			var list = world <= 0 ? a.tutorialStars : a.stars;
			int idx = world <= 0 ? stage - 1 : (world - 1) * 20 + stage - 1;
			if (idx >= 0)
			{
				while (list.Count <= idx) list.Add(new Stars());
				var st = list[idx];
				st.s1 |= r.Int("star1"); st.s2 |= r.Int("star2"); st.s3 |= r.Int("star3");
			}
			var def = r.D.Stage(world, stage);
			int gundu = def?.gundu ?? 0, heroexp = def?.charXP ?? 0, playerexp = def?.playerXP ?? 0;
			a.gundu += gundu;
			int team = a.pendingTeam;
			foreach (var h in AliveHeroes(a, team, alive)) s.GiveHeroExp(h, heroexp);
			string drops = RollDrops(r, a, def);
			var lvup = s.GivePlayerExp(a, playerexp);
			if (world <= 0)
			{
				a.tutorialidx = Math.Max(a.tutorialidx, stage);
				if (stage == 4)
				{
					var guest = a.heroes.FirstOrDefault(h => h.inv == 1 && h.code == "H06_01");
					if (guest != null) s.RemoveHero(a, guest);
				}
			}
			ApiPlayer.UsedAlly(s, a, r["friendid"]);
			s.Count(a, "CLEARSTAGE");
			var o = Req.Ok();
			o["drops"] = drops;
			o["gundu"] = gundu;
			o["heroexp"] = heroexp;
			o["playerexp"] = playerexp;
			if (lvup != null) o["playerlvup"] = lvup;
			return o;
		}

		/// After a rewarded video on the victory screen: the stage's gundu and hero exp again, plus 5 koko.
		[Api("/player/adventure/extrareward.php")]
		static JsonNode ExtraReward(Req r)
		{
			var a = r.A;
			if (!a.extraReady) return Req.Err(121);
			a.extraReady = false;
			int world = r.Int("world"), stage = r.Int("stage");
			var def = r.D.Stage(world, stage);
			int gundu = def?.gundu ?? 0, heroexp = def?.charXP ?? 0, koko = 5;
			a.gundu += gundu;
			a.koko += koko;
			foreach (var h in AliveHeroes(a, a.pendingTeam, r.Int("heroalive"))) r.S.GiveHeroExp(h, heroexp);
			var o = Req.Ok();
			o["koko"] = koko;
			o["gundu"] = gundu;
			o["heroexp"] = heroexp;
			return o;
		}

		// ---- special dungeon ----

		static void DungeonDay(State s, Account a)
		{
			var now = s.Now;
			if (now.Date > a.dungeonDay.Date) { a.dungeonDay = now; a.dungeonParts = 0; }
		}

		/// The dungeon of the day as the client counts it: weekday 1..7 (Sunday 7), entry day-1.
		static int Weekday(State s) => (int)s.Now.DayOfWeek == 0 ? 7 : (int)s.Now.DayOfWeek;

		[Api("/player/specialdungeon/dungeonget.php")]
		static JsonNode DungeonGet(Req r)
		{
			var a = r.A;
			var s = r.S;
			DungeonDay(s, a);
			var now = s.Now;
			return Req.Ok(new JsonObject
			{
				["day"] = Weekday(s),
				["totalpart"] = a.dungeonParts,
				["timediff"] = Math.Max(1, (int)(now.Date.AddDays(1) - now).TotalSeconds),
			});
		}

		public const int DungeonEntryKoko = 25;

		[Api("/player/specialdungeon/dungeonstart.php")]
		static JsonNode DungeonStart(Req r)
		{
			var a = r.A;
			DungeonDay(r.S, a);
			int cost = a.dungeonParts * DungeonEntryKoko;
			if (a.koko < cost) return Req.Err(121);
			if (a.heroes.Count >= a.maxcharslot) return Req.Err(131);
			a.koko -= cost;
			a.dungeonParts++;
			a.dungeonPending = Weekday(r.S);
			return Req.Ok(new JsonObject { ["totalpart"] = a.dungeonParts });
		}

		[Api("/player/specialdungeon/dungeoncleared.php")]
		static JsonNode DungeonCleared(Req r)
		{
			var a = r.A;
			// The entry the account started (and hasn't lost since), on the day it was started.
			int day = a.dungeonPending;
			if (day == 0) return Req.Err(121);
			a.dungeonPending = 0;
			var list = r.D.DungeonStages;
			var def = list.Count > 0 ? list[Math.Min(list.Count - 1, day - 1)] : null;
			int gundu = def?.gundu ?? 0;
			a.gundu += gundu;
			string drops = "";
			string first = def != null && def.loot.TryGetValue("fl1", out var f) ? f.Split(';')[0] : "";
			if (r.D.Item(first) != null && !r.S.ItemSlotsFull(a)) { r.S.AddItem(a, first, 1); drops = first + ":1"; }
			r.S.GivePlayerExp(a, def?.playerXP ?? 0);
			var o = Req.Ok();
			o["drops"] = drops;
			o["gundu"] = gundu;
			return o;
		}

		// ---- PvP ----

		static readonly string[] BotNames = { "Rookie", "Ranger", "Captain", "Veteran", "Champion" };

		/// Bot players of the ladder (made once per server from the hero pool), besides real accounts.
		public static List<Opponent> Bots(State s)
		{
			lock (s)
			{
				if (s.Bots != null) return s.Bots;
				s.Bots = new List<Opponent>();
				var all = s.Data.Heroes.Values.Where(h => h.code != "H06_01").OrderBy(h => h.code, StringComparer.Ordinal).ToList();
				for (int i = 0; i < BotNames.Length && all.Count > 0; i++)
				{
					var pool = all.Where(h => h.star <= 1 + i / 2).ToList();
					if (pool.Count == 0) pool = all;
					var o = new Opponent { userid = "bot" + (i + 1), username = BotNames[i], points = 100 * i, playerexp = State.PlayerTable[Math.Min(State.PlayerTable.Length - 1, 2 + i * 3)] };
					for (int k = 0; k < 3; k++)
					{
						var d = pool[(i + k * 2) % pool.Count];
						o.heroes.Add(new Hero { code = d.code, exp = 100 * i * (k + 1), costume = 0, transcend = 0 });
					}
					s.Bots.Add(o);
				}
				return s.Bots;
			}
		}

		static Opponent AsOpponent(Account a)
		{
			var o = new Opponent { userid = a.userid, username = a.username, points = a.pvpPoints, playerexp = a.playerexp };
			for (int pos = 1; pos <= 3; pos++)
			{
				var h = a.heroes.FirstOrDefault(x => x.team[4] == pos) ?? a.heroes.FirstOrDefault(x => x.team[0] == pos);
				if (h != null) o.heroes.Add(h);
			}
			if (o.heroes.Count == 0 && a.heroes.Count > 0) o.heroes.Add(a.heroes[0]);
			return o;
		}

		static int SeasonLeft(State s) => Math.Max(1, (int)(s.SeasonEnd - s.Now).TotalSeconds);

		[Api("/player/pvp/getrank.php")]
		static JsonNode GetRank(Req r)
		{
			var s = r.S;
			var me = r.A;
			var all = Bots(s).Concat(s.Accounts.Values.Select(AsOpponent)).OrderByDescending(o => o.points).ThenBy(o => o.userid, StringComparer.Ordinal).ToList();
			var o2 = Req.Ok(new JsonArray(all.Select(o => (JsonNode)new JsonObject
			{
				["userid"] = o.userid, ["username"] = o.username, ["playerexp"] = o.playerexp, ["points"] = o.points,
				["leaderid"] = o.heroes.Count > 0 ? o.heroes[0].code : "H00_01", ["costumeid"] = o.heroes.Count > 0 ? o.heroes[0].costume : 0,
			}).ToArray()));
			o2["nextreset"] = SeasonLeft(s);
			return o2;
		}

		[Api("/player/pvp/getpvpstat.php")]
		static JsonNode GetStat(Req r)
		{
			var a = r.A;
			return Req.Ok(new JsonObject { ["pvpstat"] = new JsonObject { ["currentwin"] = a.pvpWin, ["currentlose"] = a.pvpLose, ["points"] = a.pvpPoints, ["rewardsclaimed"] = a.pvpRewardClaimed } });
		}

		public const int PvpEntryKoko = 25;

		[Api("/player/pvp/getopponent.php")]
		static JsonNode GetOpponent(Req r)
		{
			var a = r.A;
			var s = r.S;
			if (r.Int("paidentry") == 1)
			{
				if (a.koko < PvpEntryKoko) return Req.Err(151);
				a.koko -= PvpEntryKoko;
			}
			else
			{
				if (a.pvpstamina <= 0) return Req.Err(141);
				s.SpendPvpStamina(a);
			}
			var pool = Bots(s).Concat(s.Accounts.Values.Where(x => x != a && x.heroes.Count > 0).Select(AsOpponent)).ToList();
			var near = pool.OrderBy(o => Math.Abs(o.points - a.pvpPoints)).Take(3).ToList();
			var opp = near[s.Rng.Next(near.Count)];
			a.pendingOpponent = opp;
			return Req.Ok(new JsonObject
			{
				["userid"] = opp.userid, ["username"] = opp.username, ["points"] = opp.points, ["playerexp"] = opp.playerexp,
				["heroes"] = new JsonArray(opp.heroes.Take(3).Select(h => (JsonNode)new JsonObject
				{
					["heroid"] = h.code, ["heroexp"] = h.exp, ["heroplusexp"] = h.plusexp, ["costumeid"] = h.costume, ["transcendstat"] = h.transcend,
				}).ToArray()),
			});
		}

		[Api("/player/pvp/battledone.php")]
		static JsonNode BattleDone(Req r)
		{
			var a = r.A;
			var s = r.S;
			if (a.pendingOpponent == null || a.pendingOpponent.userid != r["opponentid"]) return Req.Err(121);
			bool win = r.Int("win") == 1;
			int delta = win ? 20 : -Math.Min(10, a.pvpPoints);
			a.pvpPoints += delta;
			if (win) { a.pvpWin++; a.pvppt += 10; s.Count(a, "PVPWIN"); }
			else { a.pvpLose++; a.pvppt += 3; }
			s.Count(a, "PVP");
			if (s.Accounts.TryGetValue(r["opponentid"], out var other) && other != a)
				other.pvpPoints = Math.Max(0, other.pvpPoints - (win ? 10 : -10));
			a.pendingOpponent = null;
			return Req.Ok(new JsonObject { ["pts"] = a.pvpPoints, ["ptsget"] = delta, ["wincount"] = a.pvpWin, ["losecount"] = a.pvpLose });
		}

		/// The season reward: koko by points (10 + points/10), once a season, sent to the mailbox
		/// (the client's popup says so).
		[Api("/player/pvp/getreward.php")]
		static JsonNode GetReward(Req r)
		{
			var a = r.A;
			if (a.pvpRewardClaimed == 1) return Req.Err(121);
			int koko = 10 + a.pvpPoints / 10;
			r.S.AddMail(a, "PvP season reward", "KOKO", koko);
			a.pvpRewardClaimed = 1;
			return Req.Ok(new JsonObject { ["koko"] = koko });
		}
	}
}
