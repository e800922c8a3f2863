using UnityEngine;

/// <summary>
/// One banner of the news feed: imgUrl is the picture, url what a tap opens ("func:Class.Method",
/// "url:..." or a plain address).
/// </summary>
[System.Serializable]
public class News
{
	public string imgUrl;
	public string url;
}
