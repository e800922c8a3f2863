// Stand-in game server: the client's own XML data (src/Resources as copied to the output), read with System.Xml.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace GameServer
{
	public class HeroDef { public string code; public int rarity, star, tipe; }
	public class ItemDef { public string code, type; public int rarity; public float value; }
	public class StageDef
	{
		public int id, gundu, playerXP, charXP, energycost;
		public string code;
		public Dictionary<string, string> loot = new Dictionary<string, string>();
	}
	public class CheckinDef { public int day; public string item, gundu, koko; }
	public class QuestDef { public int id, requirement, koko, gundu; public string name; }
	public class AchievementDef { public int group, id, num, requirement, koko, gundu; public string name; }
	public class GachaDef { public List<string> heroes = new List<string>(); public List<string> items = new List<string>(); }

	public class GameData
	{
		static readonly string[] Rarities = { "Common", "Uncommon", "Rare", "Epic" };
		static readonly string[] Tipes = { "Attacker", "Tank", "Support", "Generalist" };
		static readonly string[] ItemRarities = { "COMMON", "UNCOMMON", "RARE" };
		public static readonly string[] LootFields = { "fl1", "fl2", "hc", "hu", "hr", "matc", "matu", "matr", "eqc", "equ", "eqr", "su1", "su2", "su3" };

		public readonly Dictionary<string, HeroDef> Heroes = new Dictionary<string, HeroDef>();
		public readonly Dictionary<string, ItemDef> Items = new Dictionary<string, ItemDef>();
		public readonly List<StageDef> Stages, TutorialStages, DungeonStages;
		public readonly List<GachaDef> Gacha = new List<GachaDef>();
		public readonly List<CheckinDef> Checkin = new List<CheckinDef>();
		public readonly List<QuestDef> Quests = new List<QuestDef>();
		public readonly List<AchievementDef> Achievements = new List<AchievementDef>();
		public readonly Dictionary<string, List<int>> Costumes = new Dictionary<string, List<int>>();
		// (rarity, transcend level) -> price
		public readonly Dictionary<(int, int), int> TranscendCost = new Dictionary<(int, int), int>();

		readonly Dictionary<string, string> files = new Dictionary<string, string>();

		public GameData(string resourcesRoot)
		{
			if (Directory.Exists(resourcesRoot))
				foreach (string f in Directory.GetFiles(resourcesRoot, "*.xml", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
					files[Path.GetFileNameWithoutExtension(f)] = f;

			foreach (XmlElement e in Elements("character", "characters/character"))
			{
				var h = new HeroDef
				{
					code = e.GetAttribute("code"),
					rarity = Math.Max(0, Array.IndexOf(Rarities, e.GetAttribute("rarity"))),
					star = Int(e.GetAttribute("star")),
					tipe = Math.Max(0, Array.IndexOf(Tipes, Child(e, "tipe"))),
				};
				Heroes[h.code] = h;
			}
			foreach (XmlElement e in Elements("item", "items/item"))
			{
				var i = new ItemDef
				{
					code = e.GetAttribute("code"),
					type = Child(e, "type") ?? "MAT",
					rarity = Math.Max(0, Array.IndexOf(ItemRarities, Child(e, "rarity"))),
					value = Float(Child(e, "value")),
				};
				Items[i.code] = i;
			}
			Stages = ReadStages("stages");
			TutorialStages = ReadStages("stagestutorial");
			DungeonStages = ReadStages("stagesdungeon");
			foreach (XmlElement e in Elements("selectorlist", "details/detail"))
			{
				var g = new GachaDef();
				foreach (XmlElement h in e.SelectNodes("heroes/hero")) g.heroes.Add(h.GetAttribute("code"));
				foreach (XmlElement it in e.SelectNodes("items/item")) g.items.Add(it.GetAttribute("code"));
				Gacha.Add(g);
			}
			foreach (XmlElement e in Elements("dailycheckin", "dailies/data"))
				Checkin.Add(new CheckinDef { day = Int(e.GetAttribute("day")), item = Attr(e, "item"), gundu = Attr(e, "gundu"), koko = Attr(e, "koko") });
			foreach (XmlElement e in Elements(FileWith("quests/quest") ?? "quest", "quests/quest"))
				Quests.Add(new QuestDef { id = Int(e.GetAttribute("id")), name = e.GetAttribute("name"), requirement = Int(e.GetAttribute("requirement")), koko = Int(e.GetAttribute("koko")), gundu = Int(e.GetAttribute("gundu")) });
			foreach (XmlElement e in Elements("achievement", "achievements/achievement"))
				Achievements.Add(new AchievementDef { group = Int(e.GetAttribute("group")), id = Int(e.GetAttribute("id")), num = Int(e.GetAttribute("num")), name = e.GetAttribute("name"), requirement = Int(e.GetAttribute("requirement")), koko = Int(e.GetAttribute("koko")), gundu = Int(e.GetAttribute("gundu")) });
			foreach (XmlElement e in Elements("costumes", "costumes/costume"))
			{
				var ids = new List<int>();
				foreach (XmlElement c in e.SelectNodes("costumeid")) ids.Add(Int(c.GetAttribute("id")));
				Costumes[e.GetAttribute("charcode")] = ids;
			}
			foreach (XmlElement e in Elements("transcendcost", "hero"))
				TranscendCost[(Math.Max(0, Array.IndexOf(Rarities, e.GetAttribute("rarity"))), Int(e.GetAttribute("transcend")))] = Int(e.GetAttribute("price"));
			Console.WriteLine("[server] data: " + Heroes.Count + " heroes, " + Items.Count + " items, " + Stages.Count + "/" + TutorialStages.Count + "/" + DungeonStages.Count + " stages, " + Gacha.Count + " gacha lists");
		}

		List<StageDef> ReadStages(string file)
		{
			var list = new List<StageDef>();
			foreach (XmlElement e in Elements(file, "levels/level"))
			{
				var s = new StageDef
				{
					id = Int(e.GetAttribute("id")),
					code = e.GetAttribute("code"),
					gundu = Int(e.GetAttribute("gundu")),
					playerXP = Int(e.GetAttribute("playerXP")),
					charXP = Int(e.GetAttribute("charXP")),
					energycost = Int(e.GetAttribute("energycost")),
				};
				foreach (string f in LootFields)
				{
					string v = Child(e, f);
					if (!string.IsNullOrEmpty(v)) s.loot[f] = v;
				}
				list.Add(s);
			}
			return list;
		}

		XmlDocument Load(string file)
		{
			if (file == null || !files.TryGetValue(file, out string path)) return null;
			var doc = new XmlDocument();
			doc.Load(path);
			return doc;
		}

		string FileWith(string xpath)
		{
			foreach (var kv in files)
			{
				var doc = Load(kv.Key);
				if (doc.DocumentElement.SelectSingleNode(xpath) != null) return kv.Key;
			}
			return null;
		}

		IEnumerable<XmlElement> Elements(string file, string xpath)
		{
			var doc = Load(file);
			if (doc == null) return new XmlElement[0];
			return doc.DocumentElement.SelectNodes(xpath).Cast<XmlElement>();
		}

		static string Child(XmlElement e, string name) => (e.SelectSingleNode(name) as XmlElement)?.InnerText;
		static string Attr(XmlElement e, string name) => e.HasAttribute(name) ? e.GetAttribute(name) : null;
		public static int Int(string s) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;
		public static float Float(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f;

		public HeroDef Hero(string code) => code != null && Heroes.TryGetValue(code, out var h) ? h : null;
		public ItemDef Item(string code) => code != null && Items.TryGetValue(code, out var i) ? i : null;

		/// The stage the client means by world/stage: world 0 the tutorial list, otherwise planet world-1.
		public StageDef Stage(int world, int stage)
		{
			var list = world <= 0 ? TutorialStages : Stages;
			int idx = world <= 0 ? stage - 1 : (world - 1) * 20 + stage - 1;
			return idx >= 0 && idx < list.Count ? list[idx] : null;
		}
	}
}
