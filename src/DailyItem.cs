using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inspector-bound data holder for a daily item row; it has no behaviour of its own.
/// </summary>
public class DailyItem : MonoBehaviour
{
	public Text ItemName;
	public GameObject ItemIcon;
	public bool isMail;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
