/*
 * Fills 28 daily check-in reward cells whenever the object is enabled. Reward data comes from
 * MenuControl._current and the claimed count from PlayerData. Each cell gets an icon and label by
 * reward kind, then a frame colour and marker by whether it is claimed. It then opens the page of
 * the latest claimed day, and SwitchTab keeps DailyCheckinTabControl and the visible page in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyCheckinControl : MonoBehaviour {
	public DailyCheckinTabControl tabControl;
	public GameObject pnlHadiah;
	/// <summary>
	/// Index 0 colours unclaimed cells, 1 the most recently claimed cell and 2 earlier claimed
	/// cells, so at least three entries are needed.
	/// </summary>
	public Color[] frameColors;
	public Sprite imgKoko;
	public Sprite imgMarbles;
	public Sprite imgEnergy;
	public Sprite imgElements;
	public Sprite imgFriendPt;
	public Sprite imgGacha1;
	public Sprite imgGacha2;
	public Sprite imgSelector;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable() {
		// The 28 days sit in pnlHadiah as four pages of seven cells: i/7 picks the page and i%7
		// the cell, so day index 10 is page 1, cell 3. In a cell, child 0 is the icon, child 1 the
		// label and child 3 the claimed marker.
		for(int i=0;i<28;i++) {
			if(MenuControl._current.dailyCheckinList.dailies.dailis[i].koko != null){
				pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(0).GetComponent<Image>().sprite = imgKoko;
				pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(1).GetComponent<Text>().text = MenuControl._current.dailyCheckinList.dailies.dailis[i].koko+" Cocoa";
			} else if(MenuControl._current.dailyCheckinList.dailies.dailis[i].gundu != null){
				pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(0).GetComponent<Image>().sprite = imgMarbles;
				pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(1).GetComponent<Text>().text = MenuControl._current.dailyCheckinList.dailies.dailis[i].gundu+" Marbles";
			} else {
				// Other rewards are encoded as kind;value, and for FRIENDPT and STAMINA the value
				// is shown as the amount. A kind not matched below leaves the cell's earlier icon
				// and text.
				string[] itemtemp = MenuControl._current.dailyCheckinList.dailies.dailis[i].item.Split(';');
				if(itemtemp[0] == "FRIENDPT"){
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(0).GetComponent<Image>().sprite = imgFriendPt;
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(1).GetComponent<Text>().text = itemtemp[1]+" Friend Points";
				} else if(itemtemp[0] == "STAMINA"){
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(0).GetComponent<Image>().sprite = imgEnergy;
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(1).GetComponent<Text>().text = itemtemp[1]+" Energy";
				} else if(itemtemp[0] == "IGACHA") {
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(0).GetComponent<Image>().sprite = imgElements;
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(1).GetComponent<Text>().text = "Random Element";
				} else if(itemtemp[0] == "HGACHA") {
					// For HGACHA the second field only picks the sprite and label: "0" gives
					// Common Hero, anything else Random Hero.
					if(itemtemp[1] == "0"){
						pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(0).GetComponent<Image>().sprite = imgGacha1;
						pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(1).GetComponent<Text>().text = "Common Hero";
					}else {
						pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(0).GetComponent<Image>().sprite = imgGacha2;
						pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(1).GetComponent<Text>().text = "Random Hero";
					}
				} else if(itemtemp[0] == "SELECTOR"){
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(0).GetComponent<Image>().sprite = imgSelector;
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(1).GetComponent<Text>().text = "Hero Selector";
				}
			}

			if(i<PlayerData.GetCurrent().checkinCount){
				// The last claimed day keeps a white icon while older claimed days are greyed, and
				// both show the marker.
				if(i == PlayerData.GetCurrent().checkinCount - 1){
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetComponent<Image>().color = frameColors[1];
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(0).GetComponent<Image>().color = Color.white;
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(3).gameObject.SetActive(true);
				} else {
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetComponent<Image>().color = frameColors[2];
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(3).gameObject.SetActive(true);
					pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(0).GetComponent<Image>().color = Color.gray;
				}
			} else {
				pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetComponent<Image>().color = frameColors[0];
				pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(3).gameObject.SetActive(false);
				pnlHadiah.transform.GetChild(i/7).GetChild(i%7).GetChild(0).GetComponent<Image>().color = Color.white;
			}
		}
		// Integer division truncates, so a count of 8 gives 7/7 = page 1 and a count of 0 gives
		// -1/7 = page 0.
		SwitchTab((PlayerData.GetCurrent().checkinCount - 1)/7);
	}

	public void SwitchTab(int id){
		tabControl.ChangeTab(id);
		// Only the page whose index equals id stays active, so an id outside the child range hides
		// every page.
		for(int i=0; i < pnlHadiah.transform.childCount; i++) {
			if(id == i)
				pnlHadiah.transform.GetChild(i).gameObject.SetActive(true);
			else
				pnlHadiah.transform.GetChild(i).gameObject.SetActive(false);
		}
	}
}
