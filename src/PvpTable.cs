/*
 * Maps a PvP point total to a tier: the first tier in array order with min ≤ point < max wins, so
 * a max of 200 excludes 200 itself. Points that match no tier fall back to tiers[0].
 */
using UnityEngine;

public class PvpTable : MonoBehaviour {

    [System.Serializable]
    public class Tier{
        public int min;
        public int max;
        public string nama;
        public Sprite badge;
        public int level;
    }
    public Tier[] tiers;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public Tier GetTier(int point){
        foreach(Tier t in tiers){
            if(point >= t.min && point < t.max){
                return t;
            }
        }
        return tiers[0];
    }
}
