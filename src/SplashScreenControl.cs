using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class SplashScreenControl : MonoBehaviour {

	public static SplashScreenControl _current;

	public GameObject pnlLoading;
	public GameObject pnlError;

	// The client's patch version; PlayerData.ServerStatus accepts a reply only when its appver.patchver equals it.
	public int patchver;

	private ServerConnection serconn;

	public delegate void ButtonDelegate();
	ButtonDelegate buttonDelegate;

	void Awake () {
		_current = this;

		SaveLoad.Load();
		SaveData.GetCurrent();
		PlayerData.GetCurrent().patchver = patchver;
	}

	/// <summary>
	/// With no account in the save a new one is registered, otherwise the saved one signs in.
	/// </summary>
	void Start () {
		pnlError.SetActive(false);

		if (SaveData.GetCurrent().userid == null || SaveData.GetCurrent().userid == string.Empty) {
			Register();
		} else {
			Login();
		}
	}

	void OnDestroy () {
		if (_current == this) {
			_current = null;
		}
	}

	#region Account
	public void Register () {
		ShowLoading();
		SetErrorCallback(Register);

		WWWForm form = new WWWForm();
		form.AddField("devicetype", PlayerData.GetDevice());
		if (PlayerData.GetCurrent().fbid != null && PlayerData.GetCurrent().fbid != string.Empty)
			form.AddField("facebookid", PlayerData.GetCurrent().fbid);

		SendAPI(ServerConnection.hosturl + "/player/register.php", form, LoginSuccess, ShowError);
	}

	void Login () {
		ShowLoading();
		SetErrorCallback(Login);

		WWWForm form = new WWWForm();
		form.AddField("userid", SaveData.GetCurrent().userid);
		form.AddField("devicetype", PlayerData.GetDevice());

		SendAPI(ServerConnection.hosturl + "/player/login.php", form, LoginSuccess, ShowError);
	}

	/// <summary>
	/// The Facebook account already belongs to another save: that account signs in and becomes the saved one.
	/// </summary>
	public void GetSavedGameFB (string fbid) {
		ShowLoading();
		SetErrorCallback(() => GetSavedGameFB(fbid));

		WWWForm form = new WWWForm();
		form.AddField("facebookid", fbid);
		form.AddField("devicetype", PlayerData.GetDevice());

		SendAPI(ServerConnection.hosturl + "/player/login.php", form, LoginSuccess, ShowError);
	}

	void LoginSuccess (string result) {
		JSONNode n = JSON.Parse(result);

		int status = PlayerData.GetCurrent().ServerStatus(n["appver"].ToString());

		if (n["result"].AsInt == 1 && status == 1) {
			PlayerData.GetCurrent().userid = n["data"]["userid"].Value;
			PlayerData.GetCurrent().secret = n["data"]["secret"].Value;
			SaveData.GetCurrent().userid = n["data"]["userid"].Value;
			SaveLoad.Save();

			GetAdventure();
		} else if (status != 1) {
			if (status == 131) {
				ShowError(PlayerData.GetCurrent().customMessage, status);
			} else {
				ShowError(string.Empty, status);
			}
		} else if (n["errorcode"].AsInt == 911) {
			ShowError(string.Empty, 911);
		} else {
			Debug.Log(result);
			ShowError(WordingControl.GetLocalizedString("NOTIF_LOGINFAIL"), 0);
		}
	}
	#endregion

	#region Player data
	// Stars first, then heroes, then items (they link to the heroes), then friends; each step is the error dialog's retry.
	void GetAdventure () {
		SetErrorCallback(GetAdventure);
		PlayerData.GetCurrent().GetAdventure(result => GetHeroList(), ShowError);
	}

	void GetHeroList () {
		SetErrorCallback(GetHeroList);
		PlayerData.GetCurrent().GetHeroList(this, result => GetInventory(), ShowError);
	}

	void GetInventory () {
		SetErrorCallback(GetInventory);
		PlayerData.GetCurrent().GetInventory(this, result => GetFriend(), ShowError);
	}

	void GetFriend () {
		SetErrorCallback(GetFriend);
		PlayerData.GetCurrent().GetFriend(result => GoToNextScene(), ShowError);
	}

	/// <summary>
	/// A player who has not won the first tutorial battle, here or on the server, sees the prologue;
	/// everyone else goes on to the main menu.
	/// </summary>
	void GoToNextScene () {
		DismissLoading();
		SetErrorCallback(null);

		if (!SaveData.GetCurrent().isFirstTutorialDone && PlayerData.GetCurrent().tutorialClearance.Count == 0) {
			SceneManager.LoadScene("Prolog");
		} else {
			LoadingScreen.levelName = "MainMenu";
			SceneManager.LoadSceneAsync("loading");
		}
	}
	#endregion

	#region UI
	public void ShowLoading () {
		pnlLoading.SetActive(true);
	}

	public void DismissLoading () {
		pnlLoading.SetActive(false);
	}

	public void SendAPI (string url, WWWForm content, ServerConnection.PostCompleteDelegate onComplete = null, ServerConnection.PostErrorDelegate onError = null) {
		if (serconn == null) {
			serconn = new ServerConnection(this);
		}

		serconn.SendPost(url, content, onComplete, onError);
	}

	/// <summary>
	/// A nonzero code is fatal and its button goes back to the title; code 0 shows the text and its button retries the failed step.
	/// </summary>
	public void ShowError (string error, int errorcode = 0) {
		DismissLoading();
		pnlError.SetActive(true);

		if (errorcode != 0) {
			SetErrorCallback(GoToTitle);
			pnlError.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("HEAD_ERROR_01");

			if (errorcode == 111) {
				pnlError.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("HEAD_MAINTENANCE_01");
				pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = WordingControl.GetLocalizedString("SERVER_" + errorcode);
			} else if (errorcode == 131) {
				// The server text is "body;title", and the title is optional.
				pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = error.Split(';')[0];
				if (error.Split(';').Length > 1) {
					pnlError.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = error.Split(';')[1];
				}
			} else if (errorcode == 101 || errorcode == 121 || errorcode == 911) {
				pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = WordingControl.GetLocalizedString("SERVER_" + errorcode);
			}
		} else {
			Debug.Log(error);
			pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = error;
		}
	}

	public void ErrorCallback () {
		pnlError.SetActive(false);
		if (buttonDelegate != null) {
			buttonDelegate();
		}
	}

	void SetErrorCallback (ButtonDelegate dlgt) {
		buttonDelegate = dlgt;
	}

	public void GoToTitle () {
		SceneManager.LoadScene("Splash");
	}
	#endregion
}
