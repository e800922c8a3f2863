/*
 * When enabled, hides the main hero's first child and shows the cards container together with the
 * one card selected by the static heroesConsumed index.
 */
using UnityEngine.UI;
using UnityEngine;

public class PowerUpAnimationControl : MonoBehaviour
{

    public static int heroesConsumed = 5;
    public static string charCode;
    public GameObject cards;
    public static int pickedCharIdx = -1;

    public GameObject mainHero;

    GameObject character;

    CharacterData ct;

    void OnEnable()
    {
        mainHero.transform.GetChild(0).gameObject.SetActive(false);
        cards.SetActive(true);
        // The default value of 5 selects the sixth child.
        cards.transform.GetChild(heroesConsumed).gameObject.SetActive(true);
    }


    void Update()
    {

    }
}
