/*
 * Static experience lookups: cumulative level thresholds for characters of star 1 to 3 and for the
 * player, plus a flat bonus table indexed by star and rarity. In each threshold array, the level
 * is the first index whose value exceeds the experience. Entry 0 is 0 and the last entry is
 * int.MaxValue, which caps star 1 and 2 at level 30, star 3 at 40 and the player at 70. Character
 * tables are built once and cached in statics, while the player table is rebuilt on every call.
 */
using UnityEngine;

public class ExpTable : MonoBehaviour {

    private static int[] table;
    private static int[] table1;
    private static int[] table2;
    private static int[] table3;
    private static int[] playerTable;

	private static CharacterList charList;

    /// <summary>
    /// Rows of four, one row per star from 1 to 3, with the column picked by rarity's integer
    /// value; for example, star 2 with rarity value 1 gives index 4 + 1 = 5, which is 1000.
    /// </summary>
    public static int[] plusexp = new int[]{
		500,	700,	1000,	2500,
		700,	1000,	2500,	3500,
		2500,	3500,	6125,	12250
	};

	/// <summary>
	/// Returns the cached table for star 1, 2 or 3, creating it on first request; any other star
	/// returns null.
	/// </summary>
	public static int[] GetTable(int star){
		if(star == 1){
			if(table1 == null){
                table1 = new int[] { // Star 1
                        0, 
                        10, 30, 60, 100, 150, 
                        215, 295, 390, 500, 625, 
                        805, 1005, 1225, 1465, 1725,
                        2010, 2320, 2655, 3015, 3400,
                        3815, 4260, 4735, 5240, 5775,
                        6345, 6950, 7590, 8265, int.MaxValue
                    };
			}
			return table1;
		}
		else if(star == 2){
			if(table2 == null){
                table2 = new int[] { // Star 2
                        0, 
                        725, 1465, 2220, 2990, 3775, 
                        4580, 5405, 6250, 7115, 8000,
                        8910, 9845, 10805, 11790, 12800, 
                        13840, 14910, 16010, 17140, 18300, 
                        19495, 20725, 21990, 23290, 24625, 
                        26000, 27415, 28870, 30365, int.MaxValue
                    };
			}
			return table2;
		}
		else if(star == 3){
			if(table3 == null){
                table3 = new int[] { // Star 3
						0, 
                        1565, 3160, 4785, 6440, 8125,
						9850, 11615, 13420, 15265, 17150,
						19085, 21070, 23105, 25190, 27325,
						29520, 31775, 34090, 36465, 38900,
						41405, 43980, 46625, 49340, 52125,
						54985, 57915, 60915, 63985, 67125,
						71315, 76590, 82985, 90535, 99275, 
						109240, 120465, 132985, 146835, int.MaxValue
                };
			}
			return table3;
		}
		return null;
	}

    /// <summary>
    /// For example, exp 100 first falls below 170 at index 2, so level is 2 and expPct is (100 -
    /// 75) / (170 - 75), about 0.26.
    /// </summary>
    public static void GetPlayerLevel(int exp, ref int level, ref float expPct){
        playerTable = new int[] {
            0,
            75, 170, 285, 420, 575, 
            755, 960, 1190, 1450, 1770,
            2165, 2640, 3200, 3845, 4590, 
            5450, 6430, 7535, 8765, 10175,
            11780, 13585, 15595, 17810, 20245,
            22915, 25825, 28980, 32380, 36320,
            40815, 45870, 51490, 57675, 64440,
            71800, 79760, 88325, 97495, 108285,
            120710, 134775, 150485, 167840, 186855,
            207545, 229915, 253970, 279710, 310310,
            345785, 386140, 431380, 481505, 536530,
            596470, 661330, 731115, 805825, 895115,
            999000, 1117485, 1250575, 1398270, 1560585, 
            1737535, 1929125, 2135360, 2356240, int.MaxValue
        };
        for(int a = 0; a < playerTable.Length; a++){
            if(exp < playerTable[a]){
                level = a;
                // At the cap (exp 2356240 or more), only the int.MaxValue entry matches, and
                // progress is fixed at 1 instead of being divided by that huge span.
                if(a == (playerTable.Length - 1)){
                    expPct = 1f;
                }
                else{
                    expPct = (exp - playerTable[a - 1]) * 1f / (playerTable[a] - playerTable[a - 1]);
                }
                break;
            }
        }
    }

    /// <summary>
    /// The star is the last character of code, with 0 treated as 1; lvl is the first index whose
    /// threshold exceeds currExp, and exp is that level's span. For example, star 1 with currExp
    /// 100 stops at 150, giving lvl 5 and exp 150 - 100 = 50.
    /// </summary>
    public static void GetCharLevel(string code, float currExp, out int lvl, out float exp){
        string  b = code;
        b = b.Substring(b.Length - 1, 1);
        // A non-digit last character makes int.Parse throw, and digits above 3 get a null table
        // from GetTable.
        int star = int.Parse(b);
        if(star == 0){
            star = 1;
        }
        int[] table = GetTable(star);
        int chara = 1;
        for(int a = 0; a < table.Length; a++ ){
            if(currExp < table[a]){
                chara = a;
                break;
            }
        }
        lvl = chara;
        exp = table[chara] - table[chara - 1];
    }

    /// <summary>
    /// Same lookup as the overload above, and it also returns currCharExp, the experience earned
    /// inside the current level; in the star 1, currExp 100 case that is 0.
    /// </summary>
    public static void GetCharLevel(string code, float currExp, out int lvl, out float exp, out float currCharExp){
        string  b = code;
        b = b.Substring(b.Length - 1, 1);
        int star = int.Parse(b);
        if(star == 0){
            star = 1;
        }
        int[] table = GetTable(star);
        int chara = 1;
        for(int a = 0; a < table.Length; a++ ){
            if(currExp < table[a]){
                chara = a;
                break;
            }
        }
        lvl = chara;
        exp = table[chara] - table[chara - 1];
        currCharExp = currExp  - table[chara - 1];
    }

    /// <summary>
    /// Gets star and rarity from a CharacterList that is created and refreshed once and then kept
    /// in charList, then indexes plusexp the same way as the overload below.
    /// </summary>
    public static int GetPlusExp(string code){
		if(charList == null){
			charList = new CharacterList();
			charList.RefreshList();
		}
        CharacterData data = charList.GetCharByCode(code);
        int star = data.star;
        return plusexp[((star - 1) * 4) + ((int)data.rarity) ];
    }
    public static int GetPlusExp(CharacterData.Rarity rarity, int star){
        return plusexp[((star - 1) * 4) + ((int)rarity) ];
    }
}
