/*
 * Shows a skill's details as a popup that grows in and shrinks out with LeanTween. OpenSkill reads
 * the skill and type icon from MenuControl._current when it exists, otherwise from
 * GameControl._current. It acts as a toggle, since opening the code already shown closes the popup
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillDetailControl : MonoBehaviour {
	public GameObject pnlContent;
	public Text txtName;
	public Text txtDesc;
	public Image imgTipe;
	private string currCode = string.Empty;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable() {
		
	}

	public void OpenSkill(string skillCode) {
		if (currCode == skillCode) {
			CloseSkill ();
			return;
		}

		currCode = skillCode;
		this.gameObject.SetActive(true);
		Skill s = (MenuControl._current != null ? MenuControl._current.skillList : GameControl._current.skillList).GetSkillDetail(skillCode, 0);
		pnlContent.SetActive (false);
		// Child 0 starts flattened to zero height, and the text panel stays hidden until the 0.5
		// second grow finishes.
		transform.GetChild (0).GetComponent<RectTransform> ().localScale = new Vector3 (1, 0, 1);

		if (MenuControl._current != null)
			imgTipe.sprite = MenuControl._current.skillTypes[(int)s.type];
		else
			imgTipe.sprite = GameControl._current.skillTypes[(int)s.type];
		
		txtName.text = WordingControl.GetLocalizedString(s.name);
		// "[E]" in the localized description marks a line break.
		txtDesc.text = WordingControl.GetLocalizedString(s.desc).Replace("[E]", "\n");

		LeanTween.scale (transform.GetChild (0).GetComponent<RectTransform> (), Vector3.one, 0.5f).setEase (LeanTweenType.easeOutBack).setOnComplete (
			() => {
				pnlContent.SetActive(true);
			}
		);
	}

	public void CloseSkill() {
		// Clearing the code lets the same skill open again next time, and the object deactivates
		// only after the shrink ends.
		currCode = string.Empty;
		pnlContent.SetActive(false);
		LeanTween.scale (transform.GetChild (0).GetComponent<RectTransform> (), new Vector3 (1, 0, 1), 0.5f).setEase (LeanTweenType.easeInCirc).setOnComplete (
			() => {
				this.gameObject.SetActive(false);
			}
		);
	}
}
