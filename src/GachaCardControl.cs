using UnityEngine;

/// <summary>
/// One card of the three and ten card draw. The back (child 1) and its frame (child 2) turn edge-on
/// to uncover the front (child 0); the draw resets both rotations and isOpen before each reveal.
/// </summary>
public class GachaCardControl : MonoBehaviour {
	public bool isOpen;

	CharacterGachaAnimationControl gachaControl;

	/// <summary>
	/// The card's button, and CharacterGachaAnimationControl.OpenAll by name through Invoke. A card
	/// opens only once per draw; each opening is counted by CardOpen.
	/// </summary>
	public void OpenCard(){
		if(isOpen)
			return;
		isOpen = true;

		LeanTween.rotateLocal(transform.GetChild(1).gameObject, new Vector3(0,90,0), 0.25f).setEase(LeanTweenType.easeInOutQuad);
		LeanTween.rotateLocal(transform.GetChild(2).gameObject, new Vector3(0,90,0), 0.25f).setEase(LeanTweenType.easeInOutQuad);

		if(gachaControl == null)
			gachaControl = FindObjectOfType<CharacterGachaAnimationControl>();
		gachaControl.CardOpen();
	}
}
