using System.Collections;
using UnityEngine;

/// <summary>
/// Posts a form to the game server from a coroutine on the owner. An HTTP answer goes raw to
/// onComplete, whatever its result field says (the callers decode it); no answer or an HTTP error
/// goes to onError with readable text and code 0; the menu's error dialog then re-sends the same
/// request, the one retry a message keeps.
/// </summary>
public class ServerConnection
{
	public static string hosturl = "https://server.example";

	public delegate void PostCompleteDelegate(string result);
	public delegate void PostErrorDelegate(string message, int errorcode);

	public enum Error
	{
		OK = 0
	}

	MonoBehaviour owner;

	public ServerConnection(MonoBehaviour owner)
	{
		this.owner = owner;
	}

	public void SendPost(string url, WWWForm form, PostCompleteDelegate onComplete, PostErrorDelegate onError)
	{
		owner.StartCoroutine(Post(url, form, onComplete, onError));
	}

	IEnumerator Post(string url, WWWForm form, PostCompleteDelegate onComplete, PostErrorDelegate onError)
	{
		WWW www = new WWW(url, form);
		yield return www;

		if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
		{
			Debug.Log("Post " + url + " failed: " + www.error);
			if (onError != null)
			{
				onError("Connection failed. Please check your connection and try again.", (int)Error.OK);
				if (owner is MenuControl)
					((MenuControl)owner).SetErrorCallback(() => SendPost(url, form, onComplete, onError));
			}
			yield break;
		}

		Debug.Log("Post " + url + " : " + www.text);
		if (onComplete != null)
			onComplete(www.text);
	}
}
