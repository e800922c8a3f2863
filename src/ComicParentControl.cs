/*
 * Shows comic panels one at a time. Enabling the object starts at the first panel, and each tap
 * either skips the running panel animation, shows the next panel (possibly after a delay) or,
 * after the last panel, clicks the sibling Button and hides itself. Each panel that is shown has
 * its first child's Text, and that child's first child's Text, replaced by a localized string when
 * one exists. current holds the index of the next panel to show.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComicParentControl : MonoBehaviour
{
    public GameObject[] comicPnl;
    private int current;

    public float startTime;

    void OnEnable()
    {
        startTime = Time.time;
        current = 0;
        // Invoke with zero delay schedules ActivateComic instead of running it inside OnEnable.
        this.Invoke("ActivateComic", 0);
    }

    void ActivateComic()
    {
        for (int i = 0; i < comicPnl.Length; i++)
        {
            comicPnl[i].SetActive(false);
        }
        comicPnl[current].SetActive(true);
        // translate all the text menu
        if (comicPnl[current].transform.childCount > 0)
        {
            var child = comicPnl[current].transform.GetChild(0).gameObject;
            var txt = comicPnl[current].transform.GetChild(0).GetComponent<Text>();
            // "wordsnotfound" is the lookup result meaning no translation exists; in that case the
            // text is left unchanged.
            if (txt != null && WordingControl.GetLocalizedString(txt.text) != "wordsnotfound")
            {
                txt.text = WordingControl.GetLocalizedString(txt.text);
            }
            if (child.transform.childCount > 0)
            {
                txt = child.transform.GetChild(0).GetComponent<Text>();
                if (txt != null && WordingControl.GetLocalizedString(txt.text) != "wordsnotfound")
                {
                    txt.text = WordingControl.GetLocalizedString(txt.text);
                }
            }
        }
        // After this first panel, current is 1, so the tap handler treats panel current-1 as the
        // one on screen.
        current++;
    }

    void OnDisable()
    {
        for (int i = 0; i < comicPnl.Length; i++)
        {
            comicPnl[i].SetActive(false);
        }
    }

    public void ContinueComicOnTap()
    {
        // Once every panel has been shown, the tap triggers the onClick of the parent's first
        // child Button.
        if (current >= comicPnl.Length)
        {
            this.gameObject.transform.parent.GetChild(0).GetComponent<Button>().onClick.Invoke();
            this.gameObject.SetActive(false);
        }
        else
        {
            // A tap while the visible panel is still animating only skips that animation; the next
            // tap then advances.
            if (comicPnl[current - 1].GetComponent<ComicPnlAnimationControl>().isDone == false)
            {
                comicPnl[current - 1].GetComponent<ComicPnlAnimationControl>().SkipAnim();
            }
            else
            {
                var pnlAnimControl = comicPnl[current].GetComponent<ComicPnlAnimationControl>();
                // For a panel with selfActivationDelay, the first tap only schedules its
                // activation and marks delayTriggered. deactivate stays true until the delayed
                // call sets it back to false.
                if (pnlAnimControl && pnlAnimControl.selfActivationDelay > 0 && pnlAnimControl.delayTriggered == false)
                {
                    pnlAnimControl.delayTriggered = true;
                    pnlAnimControl.deactivate = true;
                    LeanTween.delayedCall(pnlAnimControl.selfActivationDelay, (obj) =>
                    {
                        comicPnl[(int)obj].GetComponent<ComicPnlAnimationControl>().deactivate = false;
                        comicPnl[(int)obj].SetActive(true);
                    }).setOnCompleteParam(current).setUseEstimatedTime(true);
                }
                else
                {
                    comicPnl[current].SetActive(true);
                }
                // translate all the text menu
                if (comicPnl[current].transform.childCount > 0)
                {
                    var child = comicPnl[current].transform.GetChild(0).gameObject;
                    var txt = comicPnl[current].transform.GetChild(0).GetComponent<Text>();
                    if (txt != null && WordingControl.GetLocalizedString(txt.text) != "wordsnotfound")
                    {
                        txt.text = WordingControl.GetLocalizedString(txt.text);
                    }
                    if (child.transform.childCount > 0)
                    {
                        txt = child.transform.GetChild(0).GetComponent<Text>();
                        if (txt != null && WordingControl.GetLocalizedString(txt.text) != "wordsnotfound")
                        {
                            txt.text = WordingControl.GetLocalizedString(txt.text);
                        }
                    }
                }
                // Incremented in both branches, so a delayed panel also counts as shown and the
                // next tap moves past it.
                current++;
            }
        }
    }
}
