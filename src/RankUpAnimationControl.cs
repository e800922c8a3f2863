/*
 * When enabled, hides the main hero's first child, then shows the cards container and its second
 * child card, which is picked by a fixed index.
 */
using UnityEngine.UI;
using UnityEngine;

public class RankUpAnimationControl : MonoBehaviour
{

    public static string charCode;
    public static string elementcode;
    public GameObject cards;

    public GameObject mainHero;

    GameObject character;

    CharacterData ct;

    void OnEnable()
    {
        mainHero.transform.GetChild(0).gameObject.SetActive(false);
        cards.SetActive(true);
        cards.transform.GetChild(1).gameObject.SetActive(true);
    }


    void Update()
    {

    }
}
