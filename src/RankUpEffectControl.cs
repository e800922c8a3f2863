/*
 * Plays the rank-up sequence each time the object is enabled. The first child's cards appear and
 * slide forward in turn. A sound then plays and the second child's effects fly onto the hero.
 * Finally the effects reset and the hero reappears with delayed sounds and a Win trigger. Stages
 * hand over through Invoke delays and LeanTween callbacks, and originalPos carries effect
 * positions from StartEffectMove to DisableEffect.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankUpEffectControl : MonoBehaviour
{

    public GameObject mainHero;
    public GameObject mainCam;
    // Use this for initialization
    void Start()
    {

    }

    public List<Vector3> originalPos = new List<Vector3>();


    void OnEnable()
    {
        // Zero-duration tweens return the camera to x 0 and the hero model to 180 degrees, the
        // pose that StartEffectMove later moves away from.
        LeanTween.moveX(mainCam, 0f, 0f);
        LeanTween.rotateLocal(mainHero.transform.GetChild(1).gameObject, new Vector3(0f, 180f, 0f), 0f);

        transform.GetChild(0).gameObject.SetActive(true);
        LeanTween.scale(transform.GetChild(0).gameObject, Vector3.one, 0f);

        for (int i = 0; i < transform.GetChild(0).childCount; i++)

        {
            LeanTween.moveLocalZ(transform.GetChild(0).GetChild(i).gameObject, -150f, 0f);
            transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
        }


        for (int i = 0; i < transform.GetChild(0).childCount; i++)

        {
            // The index is passed as the callback's parameter, so each callback gets its own card
            // index rather than reading the loop variable.
            LeanTween.delayedCall(0.1f, delegate (object child)
            {

                ActivateCards(child);
            }).setOnCompleteParam(i).setDelay((i + 1) * 0.22f);
            LeanTween.moveLocalZ(transform.GetChild(0).GetChild(i).gameObject, 0f, .075f).setDelay(0.1f + (i + 1) * 0.252f);
        }

        // Waits 0.4 s per card. With 5 cards that is 2 s, which comes after the last slide begins
        // at 0.1 + 5 × 0.252 = 1.36 s.
        Invoke("ContinueAnimation", transform.GetChild(0).childCount * 0.4f);
    }

    void ActivateCards(object child)
    {
        transform.GetChild(0).GetChild((int)child).gameObject.SetActive(true);

    }

    void ContinueAnimation()
    {
        transform.parent.GetChild(0).gameObject.SetActive(true);

        LeanTween.delayedCall(1f, delegate () {
            transform.parent.GetChild(0).GetComponent<AudioSource>().Play();
        });
        transform.GetChild(1).gameObject.SetActive(true);
        Invoke("StartEffectMove", 1f);

    }

    void StartEffectMove()
    {
        // The cards start fading 0.05 s into the 0.5 s camera pan.
        Invoke("HideCards", .05f);

        LeanTween.moveX(mainCam, -45f, .5f);
        LeanTween.rotateLocal(mainHero.transform.GetChild(1).gameObject, new Vector3(0f, 200f, 0f), .5f);


        for (int i = 0; i < transform.GetChild(1).childCount; i++)

        {
            originalPos.Add(transform.GetChild(1).GetChild(i).gameObject.transform.localPosition);

            // Every effect targets the same point, 20 units above the hero's world position.
            LeanTween.move(transform.GetChild(1).GetChild(i).gameObject, mainHero.transform.position + new Vector3(0f, 20f, 0f), .5f).setOnComplete(delegate ()
            {
                Invoke("DisableEffect", 1f);

            });
        }
    }

    void HideCards()
    {
        LeanTween.alphaCanvas(transform.GetChild(0).GetComponent<CanvasGroup>(), 0f, 0.25f).setOnComplete(delegate ()
        {
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(0).GetComponent<CanvasGroup>().alpha = 1f;
        });
    }

    void DisableEffect()
    {
        transform.parent.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);
        for (int i = 0; i < transform.GetChild(1).childCount; i++)

        {
            transform.GetChild(1).GetChild(i).gameObject.transform.localPosition = originalPos[i];
        }
        // The hero's first child is reactivated just below, and its own sound starts 0.6 s later;
        // the Win trigger and the hero's sound follow at 3 s.
        LeanTween.delayedCall(0.6f, delegate ()
        {
            mainHero.transform.GetChild(0).GetChild(0).GetComponent<AudioSource>().Play();
        });
        mainHero.transform.GetChild(0).gameObject.SetActive(true);

        LeanTween.delayedCall(3f, delegate ()
        {
            mainHero.GetComponent<AudioSource>().Play();
            mainHero.transform.GetChild(1).GetComponent<Animator>().SetTrigger("Win");

        });

    }
    // Update is called once per frame
    void Update()
    {

    }
}
