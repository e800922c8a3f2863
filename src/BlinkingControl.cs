/*
 * Fades this object's CanvasGroup out and back in forever, starting from OnEnable. Mati fades out
 * after delay and Nyala fades in, and each tween's completion starts the other.
 */
using UnityEngine;

public class BlinkingControl : MonoBehaviour
{
    public float nyala;
    public float mati;

    public float delay;

    private void OnEnable()
    {
        Mati();
    }

    void Nyala()
    {
        LeanTween.alphaCanvas(this.GetComponent<CanvasGroup>(), 1, nyala).setOnComplete(() =>
        {
            Mati();
        });
    }

    void Mati()
    {
        LeanTween.alphaCanvas(this.GetComponent<CanvasGroup>(), 0, mati).setDelay(delay).setOnComplete(() =>
        {
            Nyala();
        });
    }
}
