/*
 * Forwards ShowStar and ShowDesc to the shared GameControl instance. MoveUp tweens the first
 * child's local y up by 100 units over 0.2 seconds.
 */
using UnityEngine;

public class VictoryUIControl : MonoBehaviour
{
    public GameObject[] stars;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ShowStar()
    {
        GameControl._current.ShowStar();
    }

    public void ShowDesc()
    {
        GameControl._current.ShowDesc();
    }

    public void MoveUp()
    {
        LeanTween.moveLocalY(this.transform.GetChild(0).gameObject, this.transform.GetChild(0).localPosition.y + 100, .2f);
    }
}
