using UnityEngine;

/// <summary>
/// A shop card. Its Animator's "isOpen" flag turns the card over to its back (child 1), and back
/// again; ShopControl turns the cards back to their front when it fills them.
/// </summary>
public class ShopItemControl : MonoBehaviour {

	/// <summary>
	/// Turns the card back to its front; instant puts the Animator straight back to its first state
	/// instead of playing the turn.
	/// </summary>
	public void Deactivate(bool instant){
		Animator anim = GetComponent<Animator>();
		anim.SetBool("isOpen", false);
		if(instant)
			anim.Rebind();
	}
}
