/*
 * When enabled, shows a random loading image from a bundle chosen by language, animates a LOADING
 * label with trailing dots, and after 0.2 seconds starts loading the scene named by the static
 * levelName asynchronously. levelName must be set before this object is enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {

	[SerializeField]
	public static string levelName;
	public GameObject anim;
	bool isAnimIdle;
	public Text txtLoading;
	public Image imgLoading;
	private Sprite[] loadings;


	void Start () {
		

}
	
	// Update is called once per frame
	void Update () {

	
	}

	void OnEnable()
	{
		loadings = BundlesReferences.LoadAllAssetOnExactBundle<Sprite>("loading-" + WordingControl.GetLanguageCode());

		if (loadings.Length > 0)
		{
            imgLoading.gameObject.SetActive(true);
            txtLoading.gameObject.SetActive(true);
			imgLoading.sprite = loadings[Random.Range(0, loadings.Length)];
		}
		else
		{
			imgLoading.gameObject.SetActive(false);
			txtLoading.gameObject.SetActive(false);
		}

		if (txtLoading != null)
		{
			InvokeRepeating("ChangeLoadiingText", 0.75f, 0.75f);
		}
		
		Invoke("StartLoad", 0.2f);
	}

	public void StartLoad()
	{

		StartCoroutine(LoadLevel());
			
	}

	IEnumerator LoadLevel()
	{
		AsyncOperation asop = SceneManager.LoadSceneAsync(levelName);
		
		asop.allowSceneActivation = true;
		yield return asop;
		asop.allowSceneActivation = true;
	}

	/// <summary>
	/// Runs every 0.75 seconds, adding a dot each time and resetting to LOADING once the text is 10
	/// characters long, so the label cycles up to three dots.
	/// </summary>
	public void ChangeLoadiingText()
	{
		if (txtLoading.text.Length == 10)
		{
			txtLoading.text = "LOADING";
		}
		else
		{
			txtLoading.text += ".";
		}
	}


}
