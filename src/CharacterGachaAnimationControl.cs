/*
 * Plays the character gacha reveal. DoOpen resets the camera, doors and buttons and stores a
 * semicolon-separated list of codes. 0.25 s later OpenGacha zooms the camera, and
 * OpenGachaContinue opens the doors and picks an ending by the number of codes (1, 3 or 10). The
 * single ending fills an info panel and parents a spawned hero model into pnlSingle. The triple
 * and ten endings fly card objects along jittered spline paths to their resting spots and fill
 * each card from character data, while CardOpen counts opened cards to swap the open-all button
 * for the done button.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CharacterGachaAnimationControl : MonoBehaviour {
	/// <summary>
	/// Semicolon-separated character codes of the current pull; it is static, so all instances
	/// share the value DoOpen last set.
	/// </summary>
	public static string charCode;
	/// <summary>
	/// DoOpen puts this door at the local origin and OpenGachaContinue raises it to local Y 0.9;
	/// the multi-card endings switch on its first child.
	/// </summary>
	public GameObject pintuAtas;
	/// <summary>
	/// The side doors are reset to zero rotation, then turned to -45 and 45 degrees about Y.
	/// </summary>
	public GameObject pintuKiri;
	public GameObject pintuKanan;
	public GameObject mainCamera;
	public GameObject smokeEffect;
	public GameObject smokeEffect2;
	public AudioSource zoom;

	public GameObject pnlUI;
	public GameObject pnlSingle;
	public GameObject pnlTriple;
	public GameObject pnlTen;

	public GameObject pnlSingleInfo;
	/// <summary>
	/// Card back sprites indexed by the character's rarity cast to int, so the array needs an entry
	/// for each rarity value used.
	/// </summary>
	public Sprite[] backRarity;

	/// <summary>
	/// Each child holds one card's path waypoints; its child 1 also gives the pose the card starts
	/// from.
	/// </summary>
	public GameObject movePointTriple;
	public GameObject movePointTen;

	public GameObject pnlEfekSingle;

	/// <summary>
	/// Number of opened cards that shows the done button; it starts at 1 and OpenGachaContinue sets
	/// it to 3 or 10 for multi pulls.
	/// </summary>
	int requiredOpenCard = 1;
	/// <summary>
	/// DoOpen resets this to 0; CardOpen increments it.
	/// </summary>
	private int cardOpened;
	public GameObject btnDone;
	public GameObject btnOpenAll;

	/// <summary>
	/// Resting local positions of the cards, saved before they are moved to their start pose and
	/// used as the spline's end point.
	/// </summary>
	private List<Vector3> originalLocation;
	/// <summary>
	/// Model spawned for a single pull; DoOpen destroys the previous one before making a new one.
	/// </summary>
	private GameObject hero;

	/// <summary>
	/// False while a multi-card fly-in runs; SetAnimationDone sets it true after a delayed Invoke.
	/// </summary>
	public bool animationDone=false;

	/// <summary>
	/// Scratch fields rebuilt for each card; ToArray copies the path before the next card reuses
	/// the list.
	/// </summary>
	private List<Vector3> movementPoints;
	private Vector3 randompos;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Counts one opened card. Once the count reaches requiredOpenCard, the open-all button is
	/// swapped for the done button, and later calls keep that state.
	/// </summary>
	public void CardOpen(){
		cardOpened++;
		if (cardOpened>=requiredOpenCard){
			btnDone.SetActive(true);
			btnOpenAll.SetActive(false);
		}
	}

	void OnEnable(){
	}

	/// <summary>
	/// Empty entries are dropped when splitting, so "a;;b" counts as two codes. Only a single-code
	/// pull spawns a hero model.
	/// </summary>
	public void DoOpen(string code){
		btnOpenAll.SetActive(true);
		btnDone.SetActive(false);
		cardOpened = 0;
		charCode = code;
		// Hides the UI; the multi-card endings fade it back to 1.
		pnlUI.GetComponent<CanvasGroup>().alpha = 0;
		mainCamera.transform.localPosition = new Vector3(0.05f,3.5f,-8);
		mainCamera.transform.localEulerAngles = new Vector3(20,0,0);
		pintuKiri.transform.localEulerAngles= new Vector3(0,0,0);
		pintuKanan.transform.localEulerAngles= new Vector3(0,0,0);
		pintuAtas.transform.localPosition = new Vector3(0,0,0);
		pintuAtas.transform.GetChild(0).gameObject.SetActive(false);
		smokeEffect.SetActive(false);
		smokeEffect2.SetActive(false);

		string[] temp = charCode.Split(new string[1]{";"},System.StringSplitOptions.RemoveEmptyEntries);
		// GetCharByCode returns null for an unknown code, so a single pull with an unknown code
		// throws at data.prefabName.
		CharacterData data = MenuControl._current.charTemplate.GetCharByCode(temp[0]);
		if (charCode.Split(new string[1]{";"},System.StringSplitOptions.RemoveEmptyEntries).Length == 1){
			if (hero != null)
				Destroy(hero);
			hero = Instantiate(BundlesReferences.LoadAssetOnBundle("prefab", data.prefabName)as GameObject);
			// The idle animator is looked up under the prefab name minus its last three
			// characters, e.g. "knight_01" gives "knight_"; a name shorter than three characters
			// throws.
			hero.GetComponent<Animator>().runtimeAnimatorController = BundlesReferences.LoadAssetOnBundle("animatoridle",data.prefabName.Substring(0,data.prefabName.Length-3))as RuntimeAnimatorController;
			hero.transform.localScale = Vector3.one * hero.GetComponent<HeroControl>().realSize;
		}

		// Invoke calls by method name, so renaming OpenGacha stops the sequence without a compile
		// error.
		Invoke("OpenGacha",0.25f);
	}

	void OpenGacha(){
		zoom.Play();
		// The camera moves and tilts in 0.5 s; when the tilt finishes, OpenGachaContinue is
		// invoked 0.5 s later.
		LeanTween.moveLocal(mainCamera,new Vector3(0,0.35f,-3),0.5f);
		LeanTween.rotateLocal(mainCamera,new Vector3(-20,0,0),0.5f).setOnComplete(delegate{
			Invoke("OpenGachaContinue",0.5f);
		});
	}

	void OpenGachaContinue(){
		smokeEffect.SetActive(true);
		smokeEffect2.SetActive(true);
		LeanTween.moveLocalY(pintuAtas,0.9f,0.5f);
		LeanTween.rotateY(pintuKanan,45,0.5f);
		LeanTween.rotateY(pintuKiri,-45,0.5f);
		pintuAtas.GetComponent<AudioSource>().Play();
		pintuKanan.GetComponent<AudioSource>().Play();
		pintuKiri.GetComponent<AudioSource>().Play();
		// The camera pulls back over 0.4 s after a 0.05 s delay, while the doors take 0.5 s.
		LeanTween.moveLocal(mainCamera,new Vector3(0,1,-5),0.4f).setDelay(0.05f);
		LeanTween.rotateLocal(mainCamera,new Vector3(-10,0,0),0.4f).setDelay(0.05f);

		// Code counts other than 1, 3 or 10 schedule no ending.
		if (charCode.Split(new string[1]{";"},System.StringSplitOptions.RemoveEmptyEntries).Length == 1){
			Invoke("OpenGachaEndingSingle",1f);
		}
		else if (charCode.Split(new string[1]{";"},System.StringSplitOptions.RemoveEmptyEntries).Length == 3){
			requiredOpenCard = 3;
			Invoke("OpenGachaEndingTriple",1f);

		}
		else if (charCode.Split(new string[1]{";"},System.StringSplitOptions.RemoveEmptyEntries).Length == 10){
			requiredOpenCard = 10;
			Invoke("OpenGachaEndingTen",1f);
		}
	}

	void OpenGachaEndingSingle(){
		string[] temp = charCode.Split(new string[1]{";"},System.StringSplitOptions.RemoveEmptyEntries);
		pnlTriple.SetActive(false);
		pnlTen.SetActive(false);

		originalLocation = new List<Vector3>();
		Debug.Log(MenuControl._current.currTutorialSeq);
		// Shows tutorial step 4 only when the menu is at sequence 3 and the player at index 2.
		if(MenuControl._current.currTutorialSeq==3&&PlayerData._current.currTutorialIdx==2){
			MenuControl._current.ShowTutorial(4);
		}
		CharacterData data = MenuControl._current.charTemplate.GetCharByCode(temp[0]);
		// typeIcons is indexed by the character's tipe cast to int.
		pnlSingleInfo.transform.GetChild(0).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)data.tipe];
		pnlSingleInfo.transform.GetChild(1).GetComponent<Text>().text= "Lv. 1";
		pnlSingleInfo.transform.GetChild(2).GetComponent<Text>().text= data.nama;
		pnlSingleInfo.transform.GetChild(3).GetComponent<Text>().text= WordingControl.GetLocalizedString(data.title);

		// Turns on the first data.star of the five star icons, e.g. star 3 shows children 0 to 2.
		for (int i1=0;i1<5;i1++)
			pnlSingleInfo.transform.GetChild(4).GetChild(i1).gameObject.SetActive(i1<data.star);

		pnlEfekSingle.SetActive(true);
		// The effect panel appears at once, pnlSingle 0.3 s later, and the hero moves in 0.2 s
		// after that.
		LeanTween.delayedCall(0.3f,delegate{	
		}).setOnComplete(delegate{			
			pnlSingle.SetActive(true);
			LeanTween.delayedCall(0.2f,delegate{				
			}).setOnComplete(delegate{
				ContinueSingle(hero);	
			});
		});
	}
	/// <summary>
	/// The parameter shadows the hero field. SetParent keeps world scale by default, so realSize is
	/// applied again as local scale after reparenting.
	/// </summary>
	void ContinueSingle(GameObject hero){
		hero.transform.SetParent(pnlSingle.transform.GetChild(1));
		hero.transform.localScale = Vector3.one * hero.GetComponent<HeroControl>().realSize;
		hero.transform.localPosition = Vector3.zero;
		hero.transform.localEulerAngles = new Vector3(0,180,0);
		hero.GetComponent<Animator>().enabled = true;
	}

	/// <summary>
	/// Hides both single-pull panels, sends "restart" to an animator nested in pnlSingle, unloads
	/// unused assets and returns control to the menu.
	/// </summary>
	public void CloseSingle(){
		pnlEfekSingle.SetActive(false);
		pnlSingle.SetActive(false);
		pnlSingle.transform.GetChild(3).GetChild(3).GetComponent<Animator>().SetTrigger("restart");
		Resources.UnloadUnusedAssets();
		MenuControl._current.CloseGacha();
	}

	/// <summary>
	/// Card i must be child i of both pnlTriple and movePointTriple, and every card needs a
	/// GachaCardControl.
	/// </summary>
	void OpenGachaEndingTriple(){
		animationDone = false;
		string[] temp = charCode.Split(new string[1]{";"},System.StringSplitOptions.RemoveEmptyEntries);
		pnlSingle.SetActive(false);
		pnlTen.SetActive(false);

		originalLocation = new List<Vector3>();
		// Resets each card to its closed state: isOpen false, children 1 and 2 unrotated, child 3
		// shown until the flight ends. It then saves the resting position and jumps the card to
		// its start pose.
		for (int a1=0;a1<temp.Length;a1++){
			pnlTriple.transform.GetChild(a1).GetComponent<GachaCardControl>().isOpen = false;
			pnlTriple.transform.GetChild(a1).GetChild(1).localEulerAngles = Vector3.zero;
			pnlTriple.transform.GetChild(a1).GetChild(2).localEulerAngles = Vector3.zero;

			pnlTriple.transform.GetChild(a1).GetChild(3).gameObject.SetActive(true);
			originalLocation.Add(pnlTriple.transform.GetChild(a1).localPosition);
			pnlTriple.transform.GetChild(a1).localPosition = movePointTriple.transform.GetChild(a1).GetChild(1).transform.localPosition;
			pnlTriple.transform.GetChild(a1).localEulerAngles = movePointTriple.transform.GetChild(a1).GetChild(1).transform.localEulerAngles;

		}
		pnlTriple.SetActive(true);
		// With three cards this is 1.5 + 0.25 × 3 = 2.25 s, which covers the last card's 0.5 s
		// delay plus its 1.5 s path.
		Invoke("SetAnimationDone",1.5f + 0.25f * temp.Length);
		for (int a1=0;a1<temp.Length;a1++){
			movementPoints = new List<Vector3>();
			// With five waypoints w0 to w4 the path becomes w0, w1+j, w2+j, w3+j, original, w4+j.
			// LeanTween treats the first and last spline points as control handles, so the card
			// ends on its saved resting position.
			for (int a2 = 0; a2 < movePointTriple.transform.GetChild(a1).childCount; a2++) {
				if (a2 > 0 && a2 <= movePointTriple.transform.GetChild (a1).childCount - 1) {
					if (a2 == movePointTriple.transform.GetChild (a1).childCount - 1) {
						movementPoints.Add (originalLocation[a1]);
					}
					// Random.Range with ints excludes the max, so x and y each shift by -30 to 29
					// local units.
					randompos = movePointTriple.transform.GetChild (a1).GetChild (a2).transform.localPosition + new Vector3 (Random.Range (-30, 30), Random.Range (-30, 30), 0);
				} else {
					randompos = movePointTriple.transform.GetChild (a1).GetChild (a2).transform.localPosition;
				}
				movementPoints.Add (randompos);
			}
			GameObject obj1 = pnlTriple.transform.GetChild(a1).gameObject;
			// Each card starts 0.25 s after the previous one; the three spins use the first 0.75 s
			// of the 1.5 s flight.
			LeanTween.moveSplineLocal(obj1,movementPoints.ToArray(),1.5f).setDelay(0.25f * a1).setEase(LeanTweenType.easeInOutQuad);
			LeanTween.rotateAroundLocal(obj1,Vector3.left,550,0.75f).setDelay(0.25f * a1).setEase(LeanTweenType.easeInOutQuad);
			LeanTween.rotateAroundLocal(obj1,Vector3.down,450,0.75f).setDelay(0.25f * a1).setEase(LeanTweenType.easeInOutQuad);
			// setOnCompleteParam passes the card to the callback, which eases it to rotation (-10,
			// 0, 0) and hides child 3 when that finishes.
			LeanTween.rotateAroundLocal(obj1,Vector3.forward,360,0.75f).setDelay(0.25f * a1).setOnCompleteParam(obj1).setOnComplete(delegate(object obj) {
				GameObject newobj = obj as GameObject;
				LeanTween.rotateZ(newobj,0,0.75f).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.rotateY(newobj,0,0.75f).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.rotateX(newobj,-10,0.75f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(delegate{
					newobj.transform.GetChild(3).gameObject.SetActive(false);
				});
			});
			obj1.transform.GetChild(1).gameObject.SetActive(true);
			pintuAtas.transform.GetChild(0).gameObject.SetActive(true);

			CharacterData unlockedChar = MenuControl._current.charTemplate.GetCharByCode(temp[a1]);
			obj1.transform.GetChild(1).GetComponent<Image>().sprite =backRarity[(int)unlockedChar.rarity];
			// From here obj1 is the card's first child, which holds the face elements.
			obj1 = obj1.transform.GetChild(0).gameObject;

			//star
			for (int a2=0;a2<3;a2++)
				obj1.transform.GetChild(1).GetChild(a2).gameObject.SetActive(a2<unlockedChar.star);

			Debug.Log("Game/Character/Icon/"+unlockedChar.icon);
			obj1.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite= MenuControl._current.charIcon[unlockedChar.icon];
			obj1.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)unlockedChar.rarity];
			obj1.transform.GetChild(2).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)unlockedChar.tipe];
			obj1.transform.GetChild(3).GetComponent<Text>().text= unlockedChar.nama;
			// "lv " + 1 gives "lv 1".
			obj1.transform.GetChild(4).GetComponent<Text>().text= "lv "+1;
		}
		LeanTween.alphaCanvas(pnlUI.GetComponent<CanvasGroup>(),1,0.5f);
	}

	void OpenGachaEndingTen(){
		animationDone = false;
		string[] temp = charCode.Split(new string[1]{";"},System.StringSplitOptions.RemoveEmptyEntries);
		pnlSingle.SetActive(false);
		pnlTriple.SetActive(false);

		originalLocation = new List<Vector3>();
		for (int a1=0;a1<temp.Length;a1++){
			pnlTen.transform.GetChild(a1).GetComponent<GachaCardControl>().isOpen = false;
			pnlTen.transform.GetChild(a1).GetChild(1).localEulerAngles = Vector3.zero;
			pnlTen.transform.GetChild(a1).GetChild(2).localEulerAngles = Vector3.zero;

			pnlTen.transform.GetChild(a1).GetChild(3).gameObject.SetActive(true);
			originalLocation.Add(pnlTen.transform.GetChild(a1).localPosition);
			// Integer division sends cards 0 to 4 to movePointTen child 0 and cards 5 to 9 to
			// child 1, so the two groups of five share path sets.
			pnlTen.transform.GetChild(a1).localPosition = movePointTen.transform.GetChild(a1/5).GetChild(1).transform.localPosition;
			pnlTen.transform.GetChild(a1).localEulerAngles = movePointTen.transform.GetChild(a1/5).GetChild(1).transform.localEulerAngles;

		}
		pnlTen.SetActive(true);
		// With ten codes, 10 % 5 = 0, giving a 1.5 s wait.
		Invoke("SetAnimationDone",1.5f + 0.25f * (temp.Length%5));
		for (int a1=0;a1<temp.Length;a1++){
			movementPoints = new List<Vector3>();
			for (int a2 = 0; a2 < movePointTen.transform.GetChild(a1/5).childCount; a2++) {
				if (a2 > 0 && a2 <= movePointTen.transform.GetChild (a1/5).childCount - 1) {
					if (a2 == movePointTen.transform.GetChild (a1/5).childCount - 1) {
						movementPoints.Add (originalLocation[a1]);
					}
					randompos = movePointTen.transform.GetChild (a1/5).GetChild (a2).transform.localPosition + new Vector3 (Random.Range (-30, 30), Random.Range (-30, 30), 0);
				} else {
					randompos = movePointTen.transform.GetChild (a1/5).GetChild (a2).transform.localPosition;
				}
				movementPoints.Add (randompos);
			}
			GameObject obj1 = pnlTen.transform.GetChild(a1).gameObject;
			// The delay repeats per group, e.g. card 7 starts at 0.25 × 2 = 0.5 s, the same as
			// card 2.
			LeanTween.moveSplineLocal(obj1,movementPoints.ToArray(),1.5f).setDelay(0.25f * (a1%5)).setEase(LeanTweenType.easeInOutQuad);
			LeanTween.rotateAroundLocal(obj1,Vector3.left,500,0.75f).setDelay(0.25f * (a1%5)).setEase(LeanTweenType.easeInOutQuad);
			LeanTween.rotateAroundLocal(obj1,Vector3.up,900,0.75f).setDelay(0.25f * (a1%5)).setEase(LeanTweenType.easeInOutQuad);
			LeanTween.rotateAroundLocal(obj1,Vector3.forward,450,0.75f).setDelay(0.25f * (a1%5)).setOnCompleteParam(obj1).setOnComplete(delegate(object obj) {
				GameObject newobj = obj as GameObject;
				LeanTween.rotateZ(newobj,0,0.75f).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.rotateY(newobj,0,0.75f).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.rotateX(newobj,-10,0.75f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(delegate{
					newobj.transform.GetChild(3).gameObject.SetActive(false);
				});
			});
			obj1.transform.GetChild(1).gameObject.SetActive(true);
			pintuAtas.transform.GetChild(0).gameObject.SetActive(true);

			CharacterData unlockedChar = MenuControl._current.charTemplate.GetCharByCode(temp[a1]);
			obj1.transform.GetChild(1).GetComponent<Image>().sprite =backRarity[(int)unlockedChar.rarity];
			obj1 = obj1.transform.GetChild(0).gameObject;

			//star
			for (int a2=0;a2<3;a2++)
				obj1.transform.GetChild(1).GetChild(a2).gameObject.SetActive(a2<unlockedChar.star);

			Debug.Log("Game/Character/Icon/"+unlockedChar.icon);
			obj1.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite= MenuControl._current.charIcon[unlockedChar.icon];
			obj1.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)unlockedChar.rarity];
			obj1.transform.GetChild(2).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)unlockedChar.tipe];
			obj1.transform.GetChild(3).GetComponent<Text>().text= unlockedChar.nama;
			obj1.transform.GetChild(4).GetComponent<Text>().text= "lv "+1;
		}
		LeanTween.alphaCanvas(pnlUI.GetComponent<CanvasGroup>(),1,0.5f);
	}

	/// <summary>
	/// Invoked by name from the triple and ten endings.
	/// </summary>
	void SetAnimationDone(){
		animationDone = true;
	}

	/// <summary>
	/// Calls GachaCardControl.OpenCard by name on each still-closed child of whichever multi panel
	/// is active. The stagger is 0.15 s per child index, e.g. child 4 opens at 0.6 s, and
	/// already-open children still count toward that index.
	/// </summary>
	public void OpenAll(){
		Debug.Log("open all");

		if(pnlTriple.activeSelf){
			Debug.Log("open triple");
			for (int a1=0;a1<pnlTriple.transform.childCount;a1++){
				if (!pnlTriple.transform.GetChild(a1).GetComponent<GachaCardControl>().isOpen){
					Debug.Log("should open "+a1);
					pnlTriple.transform.GetChild(a1).GetComponent<GachaCardControl>().Invoke("OpenCard",a1*0.15f);
				}
			}
			btnOpenAll.SetActive(false);
		}
		else if(pnlTen.activeSelf){
				Debug.Log("open ten");
				for (int a1=0;a1<pnlTen.transform.childCount;a1++){
					if (!pnlTen.transform.GetChild(a1).GetComponent<GachaCardControl>().isOpen){
						Debug.Log("should open "+a1);
						pnlTen.transform.GetChild(a1).GetComponent<GachaCardControl>().Invoke("OpenCard",a1*0.15f);
					}
				}	
			btnOpenAll.SetActive(false);
			}
	}
}
