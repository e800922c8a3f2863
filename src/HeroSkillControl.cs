using UnityEngine;

/// <summary>
/// Holds references to the skill panels; it defines no behaviour of its own.
/// </summary>
public class HeroSkillControl : MonoBehaviour {
    public GameObject pnlSkill1, pnlSkill2, pnlSkillPasif, pnlSkillLeader;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable(){
		
	}
}
