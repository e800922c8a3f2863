/*
 * Runs the settings panel. On enable it copies the saved graphics level, volumes, user id and
 * language into the widgets. Each change is written to SaveData, saved with SaveLoad.Save, and
 * MenuControl and GameControl are asked to reapply. It also links the player to Facebook, Google
 * Play Games and two username/password account services: it checks the input fields, posts forms
 * through MenuControl.SendAPI, and private JSON callbacks update PlayerData and call
 * RefreshSocialButtons. A language change is saved at once and then confirmed, which reloads
 * Splash, or declined, which restores the old index. Escape closes the topmost overlay, and the
 * static ForceSetting lowers quality on low-memory devices.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingControlUI : MonoBehaviour
{
	/// <summary>
	/// Set to the instance in OnEnable, so it points at the most recently enabled panel; nothing in
	/// this class clears it.
	/// </summary>
	public static SettingControlUI _current;

	public GameObject btnFB;

	public GameObject btnGoogle;

	/// <summary>
	/// The buttons for the two username/password services exclude each other: once one is linked,
	/// RefreshSocialButtons dims and disables the other.
	/// </summary>
	public GameObject btnEE;

	public GameObject btnMMOG;

	public Button btnGraphicsHi;

	public Button btnGraphicsLo;

	public Scrollbar scrBGM;

	public Scrollbar scrSFX;

	public Image bgBGM;

	public Image bgSFX;

	public Text txtUID;

	public Text txtLanguage;

	public Sprite[] sprLanguages;

	/// <summary>
	/// Language buttons show activeBtn on the child whose index equals SaveData._current.lang and
	/// normalBtn on every other child.
	/// </summary>
	public Sprite normalBtn;

	public Sprite activeBtn;

	public GameObject pnlLanguage;

	/// <summary>
	/// Also used as the yes/no prompt for a language change; ShowPnlChangeLanguage clears its first
	/// grandchild Text and puts the message in txtLoadGame.
	/// </summary>
	[Header("LoadGame")]
	public GameObject pnlLoadGame;

	public Text txtLoadGame;

	public GameObject pnlEiteLogin;

	public GameObject pnlMMOGLogin;

	public GameObject pnlEiteRegis;

	/// <summary>
	/// True when the active scene is named "battle"; RefreshBahasa and RefreshSocialButtons then
	/// return early and leave their widgets untouched.
	/// </summary>
	private bool isInBattle;

	/// <summary>
	/// Language index that was active before ChooseLanguage switched; DontChangeLanguage puts it
	/// back.
	/// </summary>
	private int lastBahasa;

	/// <summary>
	/// True while a new language is saved but not yet confirmed, so Escape on the prompt reverts
	/// the change instead of only animating the panel closed.
	/// </summary>
	private bool isBahasa;

	private void Start()
	{
		// -1 is Unity's SleepTimeout.NeverSleep, so the screen does not dim on its own once this
		// has run.
		Screen.sleepTimeout = -1;
	}

	private void Update()
	{
		// Escape, which Unity also reports for the Android back key, closes one overlay per press
		// in this priority: news web view, error, the three account panels, prompt, language list,
		// and last the settings panel itself.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (MenuControl._current.pnlWebViewNews.activeSelf)
			{
				MenuControl._current.pnlWebViewNews.GetComponent<WebViewControl>().CloseWebView();
			}
			else if (MenuControl._current.pnlError.activeSelf)
			{
				MenuControl._current.DismissError();
			}
			else if (pnlMMOGLogin.activeSelf)
			{
				// Each panel's first child holds an ImageCloseAnimation, and closing goes through
				// that animation.
				pnlMMOGLogin.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
			}
			else if (pnlEiteRegis.activeSelf)
			{
				pnlEiteRegis.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
			}
			else if (pnlEiteLogin.activeSelf)
			{
				pnlEiteLogin.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
			}
			else if (pnlLoadGame.activeSelf)
			{
				// With a language change pending, Escape counts as declining it:
				// DontChangeLanguage restores the old index and starts the prompt's close
				// animation through CloseLanguage, and SetActive(false) then hides the prompt at
				// once.
				if (isBahasa)
				{
					DontChangeLanguage();
					pnlLoadGame.SetActive(false);
				}
				else
				{
					pnlLoadGame.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
				}
			}
			else if (pnlLanguage.activeSelf)
			{
				pnlLanguage.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
			}
			else
			{
				MenuControl._current.DismissSetting();
			}
		}
	}

	private void OnEnable()
	{
		isInBattle = (SceneManager.GetActiveScene().name == "battle");
		_current = this;
		// Graphics 0 is the low level. The button for the level already in use is disabled, so
		// only the other one can be pressed; ChangeGraphicsSetting applies the same rule.
		if (SaveData.GetCurrent().graphics == 0)
		{
			btnGraphicsLo.interactable = false;
			btnGraphicsHi.interactable = true;
		}
		else
		{
			btnGraphicsLo.interactable = true;
			btnGraphicsHi.interactable = false;
		}
		// The saved volumes drive both the scrollbar position and the background fill amount, and
		// Unity keeps both within 0 to 1.
		scrBGM.value = SaveData.GetCurrent().bgmVol;
		scrSFX.value = SaveData.GetCurrent().sfxVol;
		bgBGM.fillAmount = SaveData.GetCurrent().bgmVol;
		bgSFX.fillAmount = SaveData.GetCurrent().sfxVol;
		// The user id shown here comes from SaveData, while the social checks below read
		// PlayerData.
		txtUID.text = SaveData._current.userid;
		RefreshBahasa();
		Debug.Log(Social.Active.localUser.authenticated);
		RefreshSocialButtons();
	}

	private void RefreshBahasa()
	{
		if (isInBattle)
		{
			return;
		}
		if (txtLanguage != null)
		{
			if (SaveData._current.lang == 0)
			{
				txtLanguage.text = "ENGLISH";
			}
			if (SaveData._current.lang == 1)
			{
				txtLanguage.text = "BAHASA";
			}
			if (SaveData._current.lang == 2)
			{
				txtLanguage.text = "THAI";
			}
			if (SaveData._current.lang == 3)
			{
				txtLanguage.text = "Tiếng Việt";
			}
		}
	}

	/// <summary>
	/// Sets each link button from the PlayerData ids. An id counts as linked only when it is
	/// non-null, non-empty and does not contain NULL in any letter case. Linked buttons show
	/// UI_SETTING_12 and unlinked ones UI_SETTING_13.
	/// </summary>
	public void RefreshSocialButtons()
	{
		Debug.Log("fb login " + FB.IsLoggedIn);
		if (isInBattle)
		{
			return;
		}
		// Facebook also needs a live SDK session; a stored fbid with FB.IsLoggedIn false leaves
		// the button enabled.
		if (FB.IsLoggedIn && PlayerData.GetCurrent().fbid != null && PlayerData.GetCurrent().fbid != string.Empty && !PlayerData.GetCurrent().fbid.ToUpper().Contains("NULL"))
		{
			btnFB.GetComponent<Button>().interactable = false;
			btnFB.transform.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SETTING_12");
		}
		else
		{
			btnFB.GetComponent<Button>().interactable = true;
			btnFB.transform.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SETTING_13");
		}
		Debug.Log("soc auth " + Social.Active.localUser.authenticated + " " + PlayerData.GetCurrent().gid);
		// The Google button is never disabled here, so pressing it while signed in reaches the
		// sign-out branch of LoginGoogle.
		if (Social.Active.localUser.authenticated && PlayerData.GetCurrent().gid != null && PlayerData.GetCurrent().gid != string.Empty && !PlayerData._current.gid.ToUpper().Contains("NULL"))
		{
			btnGoogle.transform.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SETTING_12");
		}
		else
		{
			btnGoogle.transform.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SETTING_13");
		}
		bool isEELinked = false;
		// This test also treats "0" as unlinked; for example, "0", "Null" or an empty eeid leave
		// the button enabled.
		if (PlayerData.GetCurrent().eeid != string.Empty && PlayerData.GetCurrent().eeid != "null" && PlayerData.GetCurrent().eeid != "0" && PlayerData.GetCurrent().eeid != null && !PlayerData._current.eeid.ToUpper().Contains("NULL"))
		{
			isEELinked = true;
			btnEE.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
			btnEE.GetComponent<Button>().interactable = false;
			btnEE.transform.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SETTING_12");
		}
		else
		{
			btnEE.GetComponent<Button>().interactable = true;
			btnEE.transform.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SETTING_13");
			btnEE.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
		}
		// When eeid is linked, the MMOG button is dimmed to half alpha and disabled whatever
		// mmogid holds.
		if (isEELinked)
		{
			btnMMOG.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
			btnMMOG.GetComponent<Button>().interactable = false;
			btnMMOG.transform.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SETTING_13");
		}
		else if (PlayerData.GetCurrent().mmogid != string.Empty && PlayerData.GetCurrent().mmogid != "null" && PlayerData.GetCurrent().mmogid != "0" && PlayerData.GetCurrent().mmogid != null && !PlayerData._current.mmogid.ToUpper().Contains("NULL"))
		{
			btnMMOG.GetComponent<Button>().interactable = false;
			btnMMOG.transform.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SETTING_12");
			btnMMOG.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
			// This overrides the full colour and state the eeid block set on btnEE, so that block
			// has to run first.
			btnEE.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
			btnEE.GetComponent<Button>().interactable = false;
		}
		else
		{
			btnMMOG.GetComponent<Button>().interactable = true;
			btnMMOG.transform.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SETTING_13");
			btnMMOG.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
		}
	}

	public void LogOutFB()
	{
		FB.LogOut();
	}

	public void ChangeGraphicsSetting(int lvl)
	{
		// Devices reporting 800 MB of RAM or less are shifted one level down, so a request for
		// level 1 (high) is stored as 0 (low), and a request for 0 stays at 0.
		if (SystemInfo.systemMemorySize <= 800)
		{
			lvl = Mathf.Max(0, lvl - 1);
		}
		// The buttons read back the stored value, which can differ from the request. On a 512 MB
		// device, a request for 1 stores 0, so Lo is disabled and Hi stays pressable.
		SaveData.GetCurrent().graphics = lvl;
		SaveLoad.Save();
		if (SaveData.GetCurrent().graphics == 0)
		{
			btnGraphicsLo.interactable = false;
			btnGraphicsHi.interactable = true;
		}
		else
		{
			btnGraphicsLo.interactable = true;
			btnGraphicsHi.interactable = false;
		}
		MenuControl.ApplySetting();
		GameControl.ApplySetting();
	}

	public void ChangeBGM(float vol)
	{
		// Each call saves to storage and then asks both MenuControl and GameControl to reapply;
		// ChangeSfx does the same for sfxVol.
		SaveData.GetCurrent().bgmVol = vol;
		SaveLoad.Save();
		MenuControl.ApplySetting();
		GameControl.ApplySetting();
	}

	public void ChangeSfx(float vol)
	{
		SaveData.GetCurrent().sfxVol = vol;
		SaveLoad.Save();
		MenuControl.ApplySetting();
		GameControl.ApplySetting();
	}

	public void LoginFB()
	{
		// The flag and loading view are set before the SDK call. The result goes to
		// MenuControl._current.AuthCallback, and nothing in this class dismisses the loading view
		// on this path.
		MenuControl._current.isFacebookLogin = true;
		MenuControl._current.ShowLoading();
		FB.LogInWithReadPermissions(new List<string>
		{
			"public_profile",
			"email",
			"user_friends"
		}, MenuControl._current.AuthCallback);
	}

	public void LoginGoogle()
	{
		// Works as a toggle: it signs in when not authenticated, and otherwise signs out of Play
		// Games and refreshes the buttons.
		if (!Social.Active.localUser.authenticated)
		{
			MenuControl._current.ShowLoading();
			// Passing true tells TryLoginGoogle the loading view is up, so a failed sign-in
			// dismisses it.
			TryLoginGoogle(true);
		}
		else
		{
			PlayGamesPlatform.Instance.SignOut();
			RefreshSocialButtons();
		}
	}

	/// <summary>
	/// On success, a stored gid naming a different account than the one just signed in leads to
	/// GetSavedGame for the new id. No stored gid, or the same one, sends the id to the server
	/// through SetSocial. On failure the loading view is dismissed only when loadingShown is true;
	/// callers using the default false see no change.
	/// </summary>
	public void TryLoginGoogle(bool loadingShown = false)
	{
		Social.Active.localUser.Authenticate(delegate(bool success)
		{
			if (success)
			{
				Debug.Log("Social sakses");
				if (PlayerData.GetCurrent().gid != null && PlayerData.GetCurrent().gid != string.Empty && !PlayerData.GetCurrent().gid.ToUpper().Contains("NULL") && PlayerData.GetCurrent().gid != Social.Active.localUser.id)
				{
					Debug.Log(PlayerData.GetCurrent().gid + " " + Social.Active.localUser.id);
					MenuControl._current.GetSavedGame(Social.Active.localUser.id);
				}
				else
				{
					SetSocial();
				}
			}
			else if (loadingShown)
			{
				MenuControl._current.DismissLoading();
			}
		});
	}

	/// <summary>
	/// Handles the setsocial reply. Result 1 stores the signed-in id as gid and refreshes the
	/// buttons. Errorcode 121 calls GetSavedGame with the reply's "social" value and leaves the
	/// loading view up. Anything else dismisses loading and shows NOTIF_LOGINFAIL.
	/// </summary>
	private void LoginGoogleSuccess(string result)
	{
		Debug.Log("Social " + result);
		JSONNode response = JSON.Parse(result);
		if (response["result"].AsInt == 1)
		{
			PlayerData.GetCurrent().gid = Social.Active.localUser.id;
			MenuControl._current.DismissLoading();
			RefreshSocialButtons();
		}
		else if (response["errorcode"].AsInt == 121)
		{
			MenuControl._current.GetSavedGame(response["social"].Value);
		}
		else
		{
			MenuControl._current.DismissLoading();
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_LOGINFAIL"), 0);
		}
	}

	public void SetSocial()
	{
		Debug.Log("set soc ");
		WWWForm form = new WWWForm();
		form.AddField("userid", PlayerData.GetCurrent().userid);
		form.AddField("googleid", Social.Active.localUser.id);
		form.AddField("device", PlayerData.GetDevice());
		// The error callback is set to this method before sending, so MenuControl's error path can
		// repeat the same request. Every other sender in this class registers itself the same way.
		MenuControl._current.SetErrorCallback(SetSocial);
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/setsocial.php", form, LoginGoogleSuccess, MenuControl._current.ShowError);
	}

	public void ShowPnlChangeLanguage()
	{
		// The yes and no callbacks are set on MenuControl before the prompt opens, so its answer
		// leads to DoChangeLanguage or DontChangeLanguage.
		MenuControl._current.SetYesCallback(DoChangeLanguage);
		MenuControl._current.SetNoCallback(DontChangeLanguage);
		pnlLoadGame.SetActive(true);
		pnlLoadGame.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = string.Empty;
		txtLoadGame.text = WordingControl.GetLocalizedString("NOTIF_LANG_CHANGE");
	}

	public void DoChangeLanguage()
	{
		AnalyticsHelper.ChooseLanguage(WordingControl.GetLanguageCode());
		// The new index was already saved by ChooseLanguage, so loading Splash starts again with
		// it in place.
		SceneManager.LoadScene("Splash");
	}

	/// <summary>
	/// Undoes ChooseLanguage. The highlight moves from the current index back to lastBahasa, that
	/// index is saved, the label is refreshed and the prompt is animated closed. For example, after
	/// switching 0 to 2, declining resets child 2, highlights child 0 and saves lang 0.
	/// </summary>
	public void DontChangeLanguage()
	{
		isBahasa = false;
		pnlLanguage.transform.GetChild(0).GetChild(0).GetChild(0)
			.GetChild(SaveData._current.lang)
			.GetComponent<Image>()
			.sprite = normalBtn;
		SaveData._current.lang = lastBahasa;
		pnlLanguage.transform.GetChild(0).GetChild(0).GetChild(0)
			.GetChild(SaveData._current.lang)
			.GetComponent<Image>()
			.sprite = activeBtn;
		SaveLoad.Save();
		RefreshBahasa();
		CloseLanguage();
	}

	public void OpenLanguage()
	{
		pnlLanguage.SetActive(true);
		// The language buttons are the children of pnlLanguage child 0 → 0 → 0, one per lang
		// index. All are reset first, and lang must be a valid child index or GetChild throws.
		for (int i = 0; i < pnlLanguage.transform.GetChild(0).GetChild(0).GetChild(0).childCount; i++)
		{
			pnlLanguage.transform.GetChild(0).GetChild(0).GetChild(0)
				.GetChild(i)
				.GetComponent<Image>()
				.sprite = normalBtn;
		}
		pnlLanguage.transform.GetChild(0).GetChild(0).GetChild(0)
			.GetChild(SaveData._current.lang)
			.GetComponent<Image>()
			.sprite = activeBtn;
	}

	public void ChooseLanguage(int lan)
	{
		// Picking the current language does nothing. For example, with lang 1, pressing 3 resets
		// child 1, sets lastBahasa to 1 and lang to 3, highlights child 3, saves, sets the label
		// to Tiếng Việt and opens the prompt. The switch is saved before confirmation, and
		// isBahasa lets Escape or No undo it.
		if (lan != SaveData._current.lang)
		{
			isBahasa = true;
			pnlLanguage.transform.GetChild(0).GetChild(0).GetChild(0)
				.GetChild(SaveData._current.lang)
				.GetComponent<Image>()
				.sprite = normalBtn;
			lastBahasa = SaveData._current.lang;
			SaveData._current.lang = lan;
			pnlLanguage.transform.GetChild(0).GetChild(0).GetChild(0)
				.GetChild(SaveData._current.lang)
				.GetComponent<Image>()
				.sprite = activeBtn;
			SaveLoad.Save();
			RefreshBahasa();
			ShowPnlChangeLanguage();
		}
	}

	public void CloseLanguage()
	{
		// This closes pnlLoadGame, the confirmation prompt, not pnlLanguage.
		pnlLoadGame.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
	}

	public static void ForceSetting()
	{
		// Static and independent of the panel. The tiers stack: 20 fps at base; 1024 MB or less
		// gives 15 fps, no shadow cascades and a texture limit of 1; 512 MB or less then overrides
		// this with 10 fps, LOD 1, low shadows and a texture limit of 2. Shadow cascades stay at 0
		// from the first block.
		Application.targetFrameRate = 20;
		if (SystemInfo.systemMemorySize <= 1024)
		{
			Application.targetFrameRate = 15;
			QualitySettings.shadowCascades = 0;
			QualitySettings.maximumLODLevel = 2;
			QualitySettings.realtimeReflectionProbes = false;
			QualitySettings.shadowResolution = ShadowResolution.Medium;
			if (SystemInfo.graphicsMemorySize <= 256 && Screen.width >= 900)
			{
				Application.targetFrameRate = 10;
				// Scales the current size to 70 percent in fullscreen, so 1280x720 becomes
				// 896x504.
				Screen.SetResolution(Mathf.FloorToInt((float)Screen.width * 0.7f), Mathf.FloorToInt((float)Screen.height * 0.7f), true);
			}
			QualitySettings.masterTextureLimit = 1;
		}
		if (SystemInfo.systemMemorySize <= 512)
		{
			Application.targetFrameRate = 10;
			QualitySettings.maximumLODLevel = 1;
			QualitySettings.shadowResolution = ShadowResolution.Low;
			if (SystemInfo.graphicsMemorySize <= 128 && Screen.width >= 800)
			{
				Application.targetFrameRate = 8;
				// Halves the current size in fullscreen, so 1280x720 becomes 640x360.
				Screen.SetResolution(Mathf.FloorToInt((float)Screen.width * 0.5f), Mathf.FloorToInt((float)Screen.height * 0.5f), true);
			}
			QualitySettings.masterTextureLimit = 2;
		}
	}

	public void ElnenexLogin()
	{
		MenuControl._current.ShowLoading();
		// The loading view is shown before the checks. Username is field child 1 and password is
		// child 2. The empty-after-trim checks read the Text at child 1 of each field, while the
		// posted values come from the field's own InputField.
		if (pnlEiteLogin.transform.GetChild(0).GetChild(0).GetChild(1)
			.GetChild(1)
			.GetComponent<Text>()
			.text.Trim()
			.Length <= 0)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_LOGIN_08"), 0);
		}
		else if (pnlEiteLogin.transform.GetChild(0).GetChild(0).GetChild(2)
			.GetChild(1)
			.GetComponent<Text>()
			.text.Trim()
			.Length <= 0)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_LOGIN_09"), 0);
		}
		else
		{
			WWWForm form = new WWWForm();
			// The current userid is sent so the server can tie the account to this player.
			form.AddField("userid", PlayerData.GetCurrent().userid);
			Debug.Log(pnlEiteLogin.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<InputField>().text);
			form.AddField("username", pnlEiteLogin.transform.GetChild(0).GetChild(0).GetChild(1)
				.GetComponent<InputField>().text);
			form.AddField("password", pnlEiteLogin.transform.GetChild(0).GetChild(0).GetChild(2)
				.GetComponent<InputField>().text);
			MenuControl._current.SetErrorCallback(ElnenexLogin);
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/8elogin.php", form, EiteSuccess, MenuControl._current.ShowError);
		}
	}

	/// <summary>
	/// Result 1 stores "8eid" as eeid, closes the panel and refreshes the buttons. Result -1 with
	/// errorcode 121 closes the panel and calls GetSavedGameEE for the returned id; other -1 codes
	/// only dismiss loading. Result 0 shows NOTIF_8E_LOGIN_07, and any other value shows
	/// NOTIF_LOGINFAIL.
	/// </summary>
	private void EiteSuccess(string result)
	{
		Debug.Log(result);
		MenuControl._current.DismissLoading();
		JSONNode response = JSON.Parse(result);
		if (response["result"].AsInt == 1)
		{
			AnalyticsHelper.Login8e();
			PlayerData.GetCurrent().eeid = response["8eid"].Value;
			pnlEiteLogin.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
			RefreshSocialButtons();
		}
		else if (response["result"].AsInt == -1)
		{
			if (response["errorcode"].AsInt == 121)
			{
				pnlEiteLogin.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
				MenuControl._current.GetSavedGameEE(response["8eid"].Value);
			}
		}
		else if (response["result"].AsInt == 0)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_LOGIN_07"), 0);
		}
		else
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_LOGINFAIL"), 0);
		}
	}

	public void EiteForget()
	{
		Application.OpenURL("http://accounts.example/ForgotPassword");
	}

	public void EiteRegis()
	{
		Application.OpenURL("http://accounts.example/register");
	}

	public void MMOGForget()
	{
		Application.OpenURL("http://www.portal.example/user/forgot_password");
	}

	public void MMOGRegis()
	{
		Application.OpenURL("http://loginapi.portal.example/login/form.php?lang=EN&game=portal#register");
	}

	public void MMOGLogin()
	{
		MenuControl._current.ShowLoading();
		// Same field layout and checks as ElnenexLogin, posting to mmoglogin.php instead.
		if (pnlMMOGLogin.transform.GetChild(0).GetChild(0).GetChild(1)
			.GetChild(1)
			.GetComponent<Text>()
			.text.Trim()
			.Length <= 0)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_LOGIN_08"), 0);
		}
		else if (pnlMMOGLogin.transform.GetChild(0).GetChild(0).GetChild(2)
			.GetChild(1)
			.GetComponent<Text>()
			.text.Trim()
			.Length <= 0)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_LOGIN_09"), 0);
		}
		else
		{
			WWWForm form = new WWWForm();
			form.AddField("userid", PlayerData.GetCurrent().userid);
			Debug.Log(pnlMMOGLogin.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<InputField>().text);
			form.AddField("username", pnlMMOGLogin.transform.GetChild(0).GetChild(0).GetChild(1)
				.GetComponent<InputField>().text);
			form.AddField("password", pnlMMOGLogin.transform.GetChild(0).GetChild(0).GetChild(2)
				.GetComponent<InputField>().text);
			MenuControl._current.SetErrorCallback(MMOGLogin);
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/mmoglogin.php", form, MMOGSuccess, MenuControl._current.ShowError);
		}
	}

	/// <summary>
	/// Same branches as EiteSuccess, but it stores "mmogid" as mmogid and calls GetSavedGameMMOG on
	/// errorcode 121.
	/// </summary>
	private void MMOGSuccess(string result)
	{
		Debug.Log(result);
		MenuControl._current.DismissLoading();
		JSONNode response = JSON.Parse(result);
		if (response["result"].AsInt == 1)
		{
			AnalyticsHelper.LoginMMOG();
			PlayerData.GetCurrent().mmogid = response["mmogid"].Value;
			pnlMMOGLogin.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
			RefreshSocialButtons();
		}
		else if (response["result"].AsInt == -1)
		{
			if (response["errorcode"].AsInt == 121)
			{
				pnlMMOGLogin.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
				MenuControl._current.GetSavedGameMMOG(response["mmogid"].Value);
			}
		}
		else if (response["result"].AsInt == 0)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_LOGIN_07"), 0);
		}
		else
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_LOGINFAIL"), 0);
		}
	}

	public void ElnenexRegister()
	{
		MenuControl._current.ShowLoading();
		// Fields are child 1 username, 2 email, 3 password and 4 confirmation. Checks stop at the
		// first failure: empty username, email or password, the email shape, a trimmed password
		// under 6 characters, then a confirmation that differs, compared untrimmed. For example, "
		// abc12 " trims to 5 characters and fails the length check.
		if (pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(1)
			.GetChild(1)
			.GetComponent<Text>()
			.text.Trim()
			.Length <= 0)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_LOGIN_08"), 0);
		}
		else if (pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(2)
			.GetChild(1)
			.GetComponent<Text>()
			.text.Trim()
			.Length <= 0)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_REGIS_05"), 0);
		}
		else if (pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(3)
			.GetChild(1)
			.GetComponent<Text>()
			.text.Trim()
			.Length <= 0)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_LOGIN_09"), 0);
		}
		else if (!VerifyEmailAddress(pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(2)
			.GetChild(1)
			.GetComponent<Text>()
			.text))
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_REGIS_06"), 0);
		}
		else if (pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(3)
			.GetChild(1)
			.GetComponent<Text>()
			.text.Trim()
			.Length < 6)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_REGIS_07"), 0);
		}
		else if (pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(3)
			.GetChild(1)
			.GetComponent<Text>()
			.text != pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(4)
				.GetChild(1)
				.GetComponent<Text>()
				.text)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_REGIS_04"), 0);
		}
		else
		{
			WWWForm form = new WWWForm();
			Debug.Log(pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<InputField>().text);
			Debug.Log(pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<InputField>().text);
			// Unlike the login forms, no userid is sent.
			form.AddField("email", pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(2)
				.GetComponent<InputField>().text);
			form.AddField("username", pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(1)
				.GetComponent<InputField>().text);
			form.AddField("password", pnlEiteRegis.transform.GetChild(0).GetChild(0).GetChild(3)
				.GetComponent<InputField>().text);
			MenuControl._current.SetErrorCallback(ElnenexRegister);
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/8eregister.php", form, EiteRegisSuccess, MenuControl._current.ShowError);
		}
	}

	private void EiteRegisSuccess(string result)
	{
		Debug.Log(result);
		// DismissLoading is called here, as in the login handlers.
		MenuControl._current.DismissLoading();
		JSONNode response = JSON.Parse(result);
		// On result 1 the success text goes through ShowError, the register panel animates closed
		// and the login panel opens. Result -1 shows the server's message for errorcode -1 or 0
		// and localized texts for 10 and 11; other codes show nothing. Any other result shows
		// NOTIF_LOGINFAIL.
		if (response["result"].AsInt == 1)
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_REGIS_08"), 0);
			pnlEiteRegis.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
			pnlEiteLogin.SetActive(true);
		}
		else if (response["result"].AsInt == -1)
		{
			if (response["errorcode"].AsInt == -1 || response["errorcode"].AsInt == 0)
			{
				MenuControl._current.ShowError(null, response["message"].Value, 0);
			}
			else if (response["errorcode"].AsInt == 10)
			{
				MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_REGIS_02"), 0);
			}
			else if (response["errorcode"].AsInt == 11)
			{
				MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_8E_REGIS_03"), 0);
			}
		}
		else
		{
			MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_LOGINFAIL"), 0);
		}
	}

	public static bool VerifyEmailAddress(string address)
	{
		int atIndex = address.IndexOf("@");
		if (atIndex < 1 || address.EndsWith("@"))
		{
			return false;
		}
		int dotIndex = address.IndexOf(".", atIndex);
		if (dotIndex > atIndex + 1 && !address.EndsWith("."))
		{
			return true;
		}
		return false;
	}
}
