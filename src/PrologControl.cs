/*
 * Runs a prolog slideshow: images start hidden, then from half a second on each one fades in for
 * one second, holds four seconds, fades out for one second and passes to the next. After the last
 * image, it saves player data, flags the tutorial at level and planet zero and loads the loading
 * scene asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PrologControl : MonoBehaviour {
    int curr;
    public string[] kalimats;
    public Text txtKalimat;
    public GameObject[] imgs;
    AsyncOperation asop;
    int currImg;
    int len;
    float interval;

    bool isComplete;
    bool isLoadMenu;

    public GameObject loading;

    void Start () {
        for(int i = 0; i < imgs.Length; i++) {
            imgs[i].SetActive(false);
            imgs[i].GetComponent<CanvasGroup>().alpha = 0;
        }
        Invoke("ContinueProlog", 0.5f);
    }

    void Awake() {
    }

    void ContinueProlog() {
        imgs[currImg].SetActive(true);
        // The callbacks read currImg when they run, so it must stay unchanged between the fade-in
        // and the fade-out of the same image.
        LeanTween.alphaCanvas(imgs[currImg].GetComponent<CanvasGroup>(), 1, 1).setOnComplete(()=> {
            LeanTween.alphaCanvas(imgs[currImg].GetComponent<CanvasGroup>(), 0, 1).setDelay(4).setOnComplete(()=> {
                imgs[currImg].SetActive(false);
                currImg++;
                if(currImg < imgs.Length) {
                    ContinueProlog();
                } else {
                    NextScene();
                }
            });
        });
    }

    void Update () {
     
    }

    public void Click() {
    }

    public void NextScene () {
        isLoadMenu = true;
        PlayerData.GetCurrent();
        SaveLoad.Save();
        GameControl.lvlIdx = 0;
        GameControl.isTutorial = true;
        GameControl.planetIdx = 0;
        LoadingScreen.levelName = "battle";
        SceneManager.LoadSceneAsync("loading");
    }
}
