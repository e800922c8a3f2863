/*
 * Each time the object is enabled, shows only the panel matching mode and hides the other two; any
 * other mode value hides all three.
 */
using UnityEngine;

public class PowerRankUpEffectControl : MonoBehaviour {

    public int mode; // 0 power 1 rank 2 transcend
    public GameObject pnlPowerUp;
    public GameObject pnlRankUp;
    public GameObject pnlTranscend;
	
	void Start () {
		
	}
	
	void Update () {
		
	}

    void OnEnable() {
        pnlPowerUp.SetActive(mode == 0);
        pnlRankUp.SetActive(mode == 1);
        pnlTranscend.SetActive(mode == 2);
    }
}
