using UnityEngine;

/// <summary>
/// A shop card. Its Animator's "isOpen" flag turns the card over to its back (child 1), and back
/// again; ShopControl turns the ad card back itself before a video plays.
/// </summary>
public class ShopItemControl : MonoBehaviour {
	public bool isActive;

	/// <summary>
	/// The card's button: turns it over.
	/// </summary>
	public void Activate(){
		isActive = true;
		GetComponent<Animator>().SetBool("isOpen", true);
	}

	/// <summary>
	/// Turns the card back to its front; instant puts the Animator straight back to its first state
	/// instead of playing the turn.
	/// </summary>
	public void Deactivate(bool instant){
		isActive = false;
		Animator anim = GetComponent<Animator>();
		anim.SetBool("isOpen", false);
		if(instant)
			anim.Rebind();
	}
}
