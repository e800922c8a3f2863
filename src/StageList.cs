/*
 * Loads a stage XML text from an asset bundle, deserializes it into a StageContainer and converts
 * each StageData into a StageContent. The StageContent holds a loot list and three enemy lists.
 * Which asset is read depends on isTutorial and isDungeon. RefreshList runs in Awake and rebuilds
 * stageListActual in the same order as the XML levels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Runtime form of one stage, built by RefreshList from a StageData.
/// </summary>
[System.Serializable]
public class StageContent {
	public int lootGoldMin,lootGoldMax,lootExp;
	[System.Serializable]
	public class Enemy {
		public string code;
		public int lvl;
		public string[] equips;
		public int costumeid;
		/// <summary>
		/// Only code and lvl are set; equips and costumeid keep their defaults.
		/// </summary>
		public Enemy(string code, int lvl) {
			this.code	= code;
			this.lvl	= lvl;
		}
	}
	[System.Serializable]
	public class Loot {
		public string code;
		public int qty;
		
		public Loot(string code, int qty) {
			this.code	= code;
			this.qty	= qty;
		}
	}
	
	[System.Serializable]
	public class Dialog {
		public string charCode;
		public string dialog;
		public int expression;
		public int position;
	}
	
	public List<Loot> loot;
	
	public List<Enemy> stage1;
	public List<Enemy> stage2;
	public List<Enemy> stage3;
	
	public string starcond;
	public int energyCost;
	
	public Dialog[] dialogStart;
	public Dialog[] dialogEnd;
}

public class StageList : MonoBehaviour {

	public bool				isTutorial 			= false;
	public bool isDungeon = false;
	public StageContainer 	stageContainer;
	/// <summary>
	/// RefreshList fills only stageListActual; stageList is not touched here.
	/// </summary>
	public List<StageContent> stageList;
	public List<StageContent> stageListActual;

	void Start () {
	
	}
	
	void Update () {
	
	}
	
	void Awake () {
		// Runs in Awake so the list exists before this object's Start and before Start of objects
		// loaded with it.
		RefreshList ();
	}
	
	public void RefreshList () {
		XmlSerializer serializer = new XmlSerializer(typeof(StageContainer));
		
		// The default asset is always loaded, then replaced. isDungeon is checked last, so with
		// both flags set the dungeon stages are used.
		string stringStages = BundlesReferences.LoadAssetOnBundle ("xml", "stages").ToString ();
		
		if (isTutorial) {
			stringStages = BundlesReferences.LoadAssetOnBundle ("xml", "stagestutorial").ToString ();
		}
		
		if (isDungeon) {
			stringStages = BundlesReferences.LoadAssetOnBundle ("xml", "stagesdungeon").ToString ();
		}
		
		// The text is turned back into UTF-8 bytes so the serializer can read it from a stream.
		byte[] asb = System.Text.Encoding.UTF8.GetBytes (stringStages);
		MemoryStream memStream = new MemoryStream(asb);
		stageContainer = (StageContainer)serializer.Deserialize(memStream);
		memStream.Close ();
		
		stageListActual = new List<StageContent>();
		
		for(int i=0; i<stageContainer.Stages.Count; i++) {
			StageData 	sdata		= stageContainer.Stages[i];
			StageContent scontent 	= new StageContent();
			
			// Gold has no range here: min and max are both gundu. Experience comes from charXP.
			scontent.lootGoldMin = scontent.lootGoldMax = sdata.gundu;
			scontent.lootExp = sdata.charXP;
			scontent.loot = new List<StageContent.Loot>();
			scontent.stage1 = new List<StageContent.Enemy>();
			scontent.stage2 = new List<StageContent.Enemy>();
			scontent.stage3 = new List<StageContent.Enemy>();
			
			if (sdata.fl1 != null) {
				if (sdata.fl1.Length > 0) {
					// Only the first ';' piece is kept and the quantity is always 1, so "abc;5"
					// adds Loot("abc", 1). A value made only of ';' yields an empty array, and
					// indexing it throws.
					string []lootl = sdata.fl1.Split(new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.fl2 != null && sdata.fl2 != string.Empty) {
				string []lootl = sdata.fl2.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
				scontent.loot.Add (new StageContent.Loot(
					lootl[0],
					1
					));
			}
			
			if (sdata.hc != null && sdata.hc != string.Empty) {
				// In these fields ':' separates entries and each entry's first ';' piece becomes
				// one loot item, so "a;2:b;3" adds a and b. Loot order follows the field order
				// fl1, fl2, hc through su3.
				string[] temp = sdata.hc.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.hu != null && sdata.hu != string.Empty) {
				string[] temp = sdata.hu.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.hr != null && sdata.hr != string.Empty) {
				string[] temp = sdata.hr.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.matc != null && sdata.matc != string.Empty) {
				string[] temp = sdata.matc.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.matu != null && sdata.matu != string.Empty) {
				string[] temp = sdata.matu.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.matr != null && sdata.matr != string.Empty) {
				string[] temp = sdata.matr.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.eqc != null && sdata.eqc != string.Empty) {
				string[] temp = sdata.eqc.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.equ != null && sdata.equ != string.Empty) {
				string[] temp = sdata.equ.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.eqr != null && sdata.eqr != string.Empty) {
				string[] temp = sdata.eqr.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.su1 != null && sdata.su1 != string.Empty) {
				string[] temp = sdata.su1.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.su2 != null && sdata.su2 != string.Empty) {
				string[] temp = sdata.su2.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.su3 != null && sdata.su3 != string.Empty) {
				string[] temp = sdata.su3.Split (new char[] {':'},System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach (string tempCode in temp) {
					string []lootl = tempCode.Split (new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);
					
					scontent.loot.Add (new StageContent.Loot(
						lootl[0],
						1
					));
				}
			}
			
			if (sdata.stage1 != null) {
				// Enemies are separated by ';' and split at '.' into code and level, so
				// "e1.5;e2.7" adds Enemy("e1", 5) and Enemy("e2", 7). An entry without a numeric
				// part after '.' throws in the index or in int.Parse. An empty string splits into
				// nothing and adds no enemies.
				string[] stagel = sdata.stage1.Split(new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);	
				foreach (string enemy in stagel) {
					string[] curEnemy	= enemy.Split (new char[] {'.'},System.StringSplitOptions.RemoveEmptyEntries);
					scontent.stage1.Add (new StageContent.Enemy (curEnemy[0], int.Parse (curEnemy[1])));
				}
			}
			
			if (sdata.stage2 != null && sdata.stage2 != string.Empty) {
				string[] stagel = sdata.stage2.Split(new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);	
				foreach (string enemy in stagel) {
					string[] curEnemy	= enemy.Split (new char[] {'.'},System.StringSplitOptions.RemoveEmptyEntries);
			    	scontent.stage2.Add (new StageContent.Enemy (curEnemy[0], int.Parse (curEnemy[1])));	
				}
			}
			
			if (sdata.stage3 != null && sdata.stage3 != string.Empty) {
				string[] stagel = sdata.stage3.Split(new char[] {';'},System.StringSplitOptions.RemoveEmptyEntries);	
				foreach (string enemy in stagel) {
					string[] curEnemy	= enemy.Split (new char[] {'.'},System.StringSplitOptions.RemoveEmptyEntries);
					scontent.stage3.Add (new StageContent.Enemy (curEnemy[0], int.Parse (curEnemy[1])));
				}
			}
			
			scontent.starcond 	= sdata.starcond;
			
			scontent.energyCost = sdata.energycost;
			
			// Appended in XML order, so index i here matches Stages[i].
			stageListActual.Add (scontent);
		}
	}
}
