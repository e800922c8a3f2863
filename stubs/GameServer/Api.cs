// Stand-in game server: the request context, reply helpers, and the account, player-data and social endpoints.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Req
	{
		public readonly Server Server;
		public readonly string Path;
		public readonly Dictionary<string, string> Form;
		public State S => Server.State;
		public GameData D => Server.Data;
		Account account;

		public Req(Server server, string path, Dictionary<string, string> form) { Server = server; Path = path; Form = form; }

		/// The account the request's userid names (created if the server doesn't know it).
		public Account A
		{
			get
			{
				if (account == null) { account = S.Get(this["userid"]); S.Regen(account); }
				return account;
			}
		}

		public string this[string key] => Form.TryGetValue(key, out var v) ? v : "";
		public bool Has(string key) => Form.ContainsKey(key);
		public int Int(string key, int missing = 0) => Form.ContainsKey(key) ? GameData.Int(Form[key].Trim()) : missing;

		public static JsonObject Ok(JsonNode data = null)
		{
			var o = new JsonObject { ["result"] = 1, ["errorcode"] = 0 };
			if (data != null) o["data"] = data;
			return o;
		}

		public static JsonObject Err(int code, int result = 0) => new JsonObject { ["result"] = result, ["errorcode"] = code };

		public static JsonArray Arr(IEnumerable<JsonNode> items) => new JsonArray(items.ToArray());
	}

	static class ApiPlayer
	{
		[Api("/player/register.php")]
		static JsonNode Register(Req r)
		{
			var a = r.S.Create(null);
			if (r["facebookid"] != "") a.facebookid = r["facebookid"];
			return Req.Ok(new JsonObject { ["userid"] = a.userid, ["secret"] = a.secret });
		}

		[Api("/player/login.php")]
		static JsonNode Login(Req r)
		{
			Account a = null;
			foreach (var (key, get) in new (string, Func<Account, string>)[] { ("googleid", x => x.googleid), ("facebookid", x => x.facebookid), ("8eid", x => x.eeid), ("mmogid", x => x.mmogid) })
			{
				if (r[key] == "") continue;
				a = r.S.Accounts.Values.FirstOrDefault(x => get(x) == r[key]);
				if (a == null) return Req.Err(131);
			}
			if (a == null)
			{
				if (r["userid"] == "") return Req.Err(111);
				a = r.S.Get(r["userid"]);
			}
			r.S.Last = a;
			a.secret = Guid.NewGuid().ToString("N");
			return Req.Ok(new JsonObject { ["userid"] = a.userid, ["secret"] = a.secret });
		}

		/// One claim a day (24 h after the last); after the last day of dailycheckin.xml the cycle starts again.
		public static bool CheckinReady(State s, Account a) => a.lastCheckin == null || (s.Now - a.lastCheckin.Value).TotalSeconds >= 86400;

		[Api("/player/getplayerdetail.php")]
		static JsonNode PlayerDetail(Req r)
		{
			var a = r.A;
			var s = r.S;
			s.QuestDay(a);
			var now = s.Now;
			return Req.Ok(new JsonObject
			{
				["userid"] = a.userid, ["username"] = a.username, ["secret"] = a.secret,
				["googleid"] = a.googleid, ["facebookid"] = a.facebookid, ["8eid"] = a.eeid, ["mmogid"] = a.mmogid,
				["notifid"] = a.notifid, ["ratestatus"] = a.ratestatus,
				["playerexp"] = a.playerexp, ["koko"] = a.koko, ["gundu"] = a.gundu, ["friendpt"] = a.friendpt, ["pvppt"] = a.pvppt,
				["stamina"] = a.stamina, ["maxstamina"] = a.maxstamina,
				["laststaminaregensec"] = a.stamina >= a.maxstamina ? 0 : (int)(now - a.staminaTs).TotalSeconds,
				["pvpstamina"] = a.pvpstamina, ["pvpmaxstamina"] = a.pvpmaxstamina,
				["lastpvpstaminaregensec"] = a.pvpstamina >= a.pvpmaxstamina ? 0 : (int)(now - a.pvpStaminaTs).TotalSeconds,
				["maxitemslot"] = a.maxitemslot, ["maxcharslot"] = a.maxcharslot, ["tutorialidx"] = a.tutorialidx,
				["currentreward"] = a.checkinCount, ["getreward"] = CheckinReady(s, a) ? 1 : 0,
				["kokobought"] = a.kokobought, ["leaderid"] = a.leaderid,
				["achievementdone"] = a.achievements.Values.Count(p => p.isdone == 1 && p.claimed == 0),
				["questdone"] = a.quests.Values.Count(p => p.isdone == 1 && p.claimed == 0),
				["mailnum"] = a.mails.Count,
				["chars"] = State.Heroes(a), ["items"] = State.Items(a), ["costumes"] = State.Costumes(a),
			});
		}

		[Api("/player/setcurrenttutorial.php")]
		static JsonNode SetTutorial(Req r)
		{
			r.A.tutorialidx = r.Int("tutorialidx");
			return Req.Ok();
		}

		[Api("/player/setsocial.php")]
		static JsonNode SetSocial(Req r)
		{
			var other = r.S.Accounts.Values.FirstOrDefault(x => x != r.A && x.googleid != "" && x.googleid == r["googleid"]);
			if (other != null) { var e = Req.Err(121); e["social"] = other.googleid; return e; }
			r.A.googleid = r["googleid"];
			return Req.Ok();
		}

		[Api("/player/setfacebook.php")]
		static JsonNode SetFacebook(Req r)
		{
			string fb = r["facebookid"];
			var other = r.S.Accounts.Values.FirstOrDefault(x => x.facebookid != "" && x.facebookid == fb);
			if (r["userid"] == "")
			{
				var e = Req.Err(other == null ? 131 : 121, -1); e["fbid"] = fb; return e;
			}
			if (other != null && other != r.A) { var e = Req.Err(121, -1); e["fbid"] = fb; return e; }
			r.A.facebookid = fb;
			return Req.Ok();
		}

		// The portal accounts (8e, MMOG): 8eregister.php keeps username/password; a login links the
		// portal id to the player, or names the player who already holds it.
		[Api("/player/8eregister.php")]
		static JsonNode PortalRegister(Req r)
		{
			var portal = r.S.Portal;
			{
				if (r["username"] == "" || r["password"] == "") { var e = Req.Err(0, -1); e["message"] = "Username and password are required"; return e; }
				if (portal.ContainsKey(r["username"])) return Req.Err(10, -1);
				if (portal.Values.Any(p => p.email != "" && p.email == r["email"])) return Req.Err(11, -1);
				portal[r["username"]] = (r["password"], r["email"]);
			}
			return Req.Ok();
		}

		static JsonNode PortalLogin(Req r, string key, Func<Account, string> get, Action<Account, string> set)
		{
			string id;
			{
				if (key == "8eid" && (!r.S.Portal.TryGetValue(r["username"], out var p) || p.password != r["password"])) return Req.Err(0, 0);
				if (r["username"] == "" || r["password"] == "") return Req.Err(0, 0);
				id = key + ":" + r["username"];
			}
			var holder = r.S.Accounts.Values.FirstOrDefault(x => get(x) == id);
			if (holder != null && holder != r.A) { var e = Req.Err(121, -1); e[key] = id; return e; }
			set(r.A, id);
			var o = Req.Ok(); o[key] = id; return o;
		}

		[Api("/player/8elogin.php")]
		static JsonNode EELogin(Req r) => PortalLogin(r, "8eid", a => a.eeid, (a, v) => a.eeid = v);

		[Api("/player/mmoglogin.php")]
		static JsonNode MMOGLogin(Req r) => PortalLogin(r, "mmogid", a => a.mmogid, (a, v) => a.mmogid = v);

		// ---- mail, check-in, news ----

		[Api("/player/mail/getmail.php")]
		static JsonNode GetMail(Req r) => Req.Ok(Req.Arr(r.A.mails.Select(m => (JsonNode)new JsonObject
		{
			["mailid"] = m.id, ["title"] = m.title, ["message"] = m.message, ["code"] = m.code, ["amount"] = m.amount,
		})));

		[Api("/player/mail/claimmail.php")]
		static JsonNode ClaimMail(Req r)
		{
			var a = r.A;
			var m = a.mails.FirstOrDefault(x => x.id == r["mailid"]);
			if (m == null) return Req.Err(121);
			if (m.code == "SELECTOR") return Req.Err(131);
			string got = r.S.Grant(a, m.code, m.amount, out int amount, out int error);
			if (got == null) return Req.Err(error);
			a.mails.Remove(m);
			return Req.Ok(new JsonObject { ["mailid"] = m.id, ["code"] = got, ["amount"] = amount });
		}

		[Api("/player/checkin/claim.php")]
		static JsonNode Checkin(Req r)
		{
			var a = r.A;
			var s = r.S;
			if (!CheckinReady(s, a)) return Req.Err(121);
			if (a.checkinCount >= s.Data.Checkin.Count) a.checkinCount = 0;
			var day = s.Data.Checkin.Count > 0 ? s.Data.Checkin[a.checkinCount] : new CheckinDef { koko = "10" };
			string reward;
			if (!string.IsNullOrEmpty(day.koko)) { a.koko += GameData.Int(day.koko); reward = "KOKO;" + day.koko; }
			else if (!string.IsNullOrEmpty(day.gundu)) { a.gundu += GameData.Int(day.gundu); reward = "GUNDU;" + day.gundu; }
			else
			{
				reward = day.item ?? "";
				string[] p = reward.Split(';');
				string type = p[0];
				int value = p.Length > 1 ? GameData.Int(p[1]) : 1;
				if (type == "HGACHA" || type == "IGACHA" || type == "SELECTOR") s.AddMail(a, "Daily check-in day " + (a.checkinCount + 1), type, value);
				else s.Grant(a, type, value, out _, out _);
			}
			a.checkinCount++;
			a.lastCheckin = s.Now;
			var o = Req.Ok(reward);
			o["currentreward"] = a.checkinCount;
			o["getreward"] = 0;
			return o;
		}

		[Api("/player/getnews.php")]
		static JsonNode News(Req r) => Req.Ok(new JsonArray(System.IO.File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, "news.txt"))
			.Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split(' '))
			.Select(w => (JsonNode)new JsonObject { ["imgUrl"] = r.Server.Url + "/news/" + w[0], ["url"] = w[1] }).ToArray()));

		// ---- friends ----

		/// Friends are other accounts on this server whose ids the player added, and the bot players of
		/// the PvP ladder, whom every account has as friends from the start.
		static HashSet<string> FriendsOf(Account a) => a.friends;

		[Api("/player/friend/addfriend.php")]
		static JsonNode AddFriend(Req r)
		{
			var a = r.A;
			foreach (string id in r["friendid"].Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var other = r.S.Accounts.Values.FirstOrDefault(x => x.facebookid == id || x.userid == id);
				if (other == null || other == a) continue;
				FriendsOf(a).Add(other.userid);
				FriendsOf(other).Add(a.userid);
			}
			return Req.Ok();
		}

		[Api("/player/friend/getfriendlist.php")]
		static JsonNode FriendList(Req r)
		{
			var a = r.A;
			var s = r.S;
			var list = new JsonArray();
			foreach (string id in FriendsOf(a))
			{
				// Another account (its leader) or a bot player of the PvP ladder (its first hero).
				var f = s.Accounts.TryGetValue(id, out var acc)
					? new Opponent { userid = acc.userid, username = acc.username, points = acc.pvpPoints, playerexp = acc.playerexp, heroes = acc.heroes.Where(h => h.inv == acc.leaderid).Concat(acc.heroes).ToList() }
					: ApiBattle.Bots(s).FirstOrDefault(o => o.userid == id);
				if (f == null) continue;
				var leader = f.heroes.FirstOrDefault();
				list.Add(new JsonObject
				{
					["friendid"] = f.userid, ["username"] = f.username, ["playerlv"] = State.PlayerLevel(f.playerexp),
					["leaderid"] = leader?.code ?? "H00_01", ["leaderexp"] = leader?.exp ?? 0, ["leaderplusexp"] = leader?.plusexp ?? 0,
					["pvppt"] = f.points, ["fpcd"] = 0,
					["friendcd"] = a.allyReadyAt.TryGetValue(id, out var ally) ? Math.Max(0, (int)(ally - s.Now).TotalSeconds) : 0,
					["costumeid"] = leader?.costume ?? 0, ["transcendstat"] = leader?.transcend ?? 0,
				});
			}
			return Req.Ok(list);
		}

		/// A friend's leader fought beside the player: both get friend points, the ally cools down 6 h.
		public static void UsedAlly(State s, Account a, string friendid)
		{
			if (string.IsNullOrEmpty(friendid)) return;
			a.friendpt += 10;
			a.allyReadyAt[friendid] = s.Now.AddHours(6);
			if (s.Accounts.TryGetValue(friendid, out var f)) f.friendpt += 5;
		}
	}
}
