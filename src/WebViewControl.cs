using UnityEngine;

/// <summary>
/// The news web page panel (MenuControl.pnlWebViewNews). No web view is embedded here, so closing it
/// only hides the panel.
/// </summary>
public class WebViewControl : MonoBehaviour {

	public void CloseWebView(){
		gameObject.SetActive(false);
	}
}
