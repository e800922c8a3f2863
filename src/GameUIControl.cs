/*
 * Drives the battle screen's UI: floating combat text over world objects, HP bar creation, the
 * ready and battle-start sequence, the game-over panel and the return to the menu. Awake publishes
 * the instance in the static _current so other scripts can reach its panels and camera. Start
 * fills a pool of 30 text objects under pnlDamage. The Show methods, some of them delayed through
 * LeanTween, take the first idle pooled text, place it over the target and play its animation.
 * ShowReady starts a timer that Update checks to hide the ready panel and mark the game as
 * started.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;
using Spine;
using System.Collections.Generic;

public class GameUIControl : MonoBehaviour {

    /// <summary>
    /// Set in Awake, which Unity runs before any Start, so HPBarControl.Start can read pnlHp from
    /// it.
    /// </summary>
    public static GameUIControl _current;

    public Camera mainCamera;

    [Header("DamageText")]
    public GameObject dTextPrefab;
    public GameObject pnlDamage;

    [Header("HPBar")]
    public GameObject hpPrefab;
    public GameObject hpPrefabEnemy;
    public GameObject pnlHp;

    public GameObject pnlGameOver;
    public GameObject pnlReady;
    public GameObject pnlSpecial;
    public GameObject pnlTop;

    public List<GameObject> imgSkillCheck;

    public SkeletonGraphic startBattleAnimation;

    /// <summary>
    /// Pool of 30 reusable floating texts; an entry counts as free while its Animation is not
    /// playing.
    /// </summary>
    List<GameObject> dTextList;
    /// <summary>
    /// Its sizeDelta and pivot convert viewport coordinates into anchored positions on the canvas.
    /// </summary>
    RectTransform canvas;
    float readyTime;
    bool isReady;

    private void Start()
    {
        // The pool is fixed at 30. When all 30 are animating at once, further damage, heal, miss
        // or status texts are not shown.
        canvas = transform.GetComponentInParent<Canvas>().gameObject.GetComponent<RectTransform>();

        dTextList = new List<GameObject>();
        for (int i = 0; i < 30; i++)
        {
            var newDTxt = Instantiate(dTextPrefab);
            // SetParent keeps world transform by default, so scale and rotation are reset
            // afterwards to match the panel.
            newDTxt.transform.SetParent(pnlDamage.transform);
            newDTxt.transform.localScale = Vector3.one;
            newDTxt.transform.localEulerAngles = Vector3.zero;
            dTextList.Add(newDTxt);
        }
    }

    private void Update()
    {
        if (isReady)
        {
            // The activeSelf check makes this fire once, two seconds after ShowReady; isReady
            // itself is never cleared.
            if (Time.time - readyTime > 2f && pnlReady.activeSelf)
            {
                pnlReady.SetActive(false);
                GameControl._current.isStarted = true;
            }
        }
    }

    private void Awake()
    {
        _current = this;
    }

    public void ShowReady()
    {
        isReady = true;
        readyTime = Time.time;

        // Invoke looks the method up by its string name, so renaming ShowAnimBattleStart stops the
        // animation without any compile error.
        Invoke("ShowAnimBattleStart", 0.5f);
    }

    public void ShowAnimBattleStart()
    {
        startBattleAnimation.gameObject.SetActive(true);
    }

    public void ShowDamage(int number, GameObject obj, bool isProta, float delay = 0f)
    {
        // With the default delay of 0, LeanTween still runs the callback through its scheduler
        // rather than inline.
        LeanTween.delayedCall(delay, () => DoShowDamage(number, obj, isProta));
    }

    void DoShowDamage(int number, GameObject obj, bool isProta)
    {
        
        foreach (GameObject item in dTextList)
        {
            if (item.GetComponent<Animation>().isPlaying == false)
            {
                // Viewport coordinates run 0..1 and are taken 2 world units above the object.
                // Scaling by the canvas size and subtracting size times pivot gives an anchored
                // position. With a 1920x1080 canvas and pivot (0.5,0.5), viewport (0.5,0.5) maps
                // to (0,0) and (1,1) maps to (960,540).
                Vector3 pos = _current.mainCamera.WorldToViewportPoint(obj.transform.position + (new Vector3(0f, 2f, 0f)));
                pos.x *= canvas.sizeDelta.x;
                pos.y *= canvas.sizeDelta.y;
                pos.x -= canvas.sizeDelta.x * canvas.pivot.x;
                pos.y -= canvas.sizeDelta.y * canvas.pivot.y;

                item.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(pos.x, pos.y, 0f);

                item.transform.GetChild(0).GetComponent<Text>().text = "-" + number;

                // Colour depends on the side: red for the protagonist side, white otherwise.
                if (isProta)
                    item.transform.GetChild(0).GetComponent<Text>().color = Color.red;
                else
                    item.transform.GetChild(0).GetComponent<Text>().color = Color.white;

                // Plays the Animation's default clip; while it plays, this entry is skipped by
                // later searches.
                item.GetComponent<Animation>().Play(PlayMode.StopSameLayer);

                return;
            }
        }
        
    }

    /// <summary>
    /// Runs immediately with no delay option. It does not set a colour, so the text keeps whatever
    /// colour the pooled item was last given.
    /// </summary>
    public void ShowMiss(GameObject obj)
    {
        foreach (GameObject item in dTextList)
        {
            if (item.GetComponent<Animation>().isPlaying == false)
            {
                Vector3 pos = _current.mainCamera.WorldToViewportPoint(obj.transform.position + (new Vector3(0f, 2f, 0f)));
                pos.x *= canvas.sizeDelta.x;
                pos.y *= canvas.sizeDelta.y;
                pos.x -= canvas.sizeDelta.x * canvas.pivot.x;
                pos.y -= canvas.sizeDelta.y * canvas.pivot.y;

                item.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(pos.x, pos.y, 0f);

                item.transform.GetChild(0).GetComponent<Text>().text = "Miss!";

                item.GetComponent<Animation>().Play(PlayMode.StopSameLayer);

                return;
            }
        }
    }

    public void ShowHeal(int number, GameObject obj, float delay = 0f)
    {
        LeanTween.delayedCall(delay, () => DoShowHeal(number, obj));
    }

    void DoShowHeal(int number, GameObject obj)
    {
        foreach (GameObject item in dTextList)
        {
            if (item.GetComponent<Animation>().isPlaying == false)
            {
                Vector3 pos = _current.mainCamera.WorldToViewportPoint(obj.transform.position + (new Vector3(0f, 2f, 0f)));
                pos.x *= canvas.sizeDelta.x;
                pos.y *= canvas.sizeDelta.y;
                pos.x -= canvas.sizeDelta.x * canvas.pivot.x;
                pos.y -= canvas.sizeDelta.y * canvas.pivot.y;

                item.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(pos.x, pos.y, 0f);

                item.transform.GetChild(0).GetComponent<Text>().text = "+" + number;

                item.transform.GetChild(0).GetComponent<Text>().color = Color.green;

                item.GetComponent<Animation>().Play(PlayMode.StopSameLayer);

                return;
            }
        }
    }

    public void ShowStatus(GameObject obj, string status, float delay = 0f)
    {
        LeanTween.delayedCall(delay, () => DoShowStatus(obj, status));
    }

    void DoShowStatus(GameObject obj, string status)
    {
        foreach (GameObject item in dTextList)
        {
            if (item.GetComponent<Animation>().isPlaying == false)
            {
                Vector3 pos = _current.mainCamera.WorldToViewportPoint(obj.transform.position + (new Vector3(0f, 2f, 0f)));
                pos.x *= canvas.sizeDelta.x;
                pos.y *= canvas.sizeDelta.y;
                pos.x -= canvas.sizeDelta.x * canvas.pivot.x;
                pos.y -= canvas.sizeDelta.y * canvas.pivot.y;

                item.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(pos.x, pos.y, 0f);

                item.transform.GetChild(0).GetComponent<Text>().text = status;
                item.transform.GetChild(0).GetComponent<Text>().color = Color.white;

                item.GetComponent<Animation>().Play(PlayMode.StopSameLayer);

                return;
            }
        }
    }

    /// <summary>
    /// The returned bar sits under pnlHp but does not follow anything until its
    /// HPBarControl.Prepare is called.
    /// </summary>
    public GameObject CreateHPBar(bool isProta)
    {
        var newHp = Instantiate(isProta? hpPrefab : hpPrefabEnemy);
        newHp.transform.SetParent(pnlHp.transform);
        newHp.transform.localScale = Vector3.one;
        newHp.transform.localEulerAngles = Vector3.zero;
        return newHp;
    }

    public void GameOver()
    {
        pnlGameOver.SetActive(true);
    }

    public void GoToMenu()
    {
        // Loads by scene name, so "MainMenu" must be in the build's scene list.
        SceneManager.LoadScene("MainMenu");
    }

    public void ShowUISpecial(bool isSeen)
    {
        // Depends on the first child carrying an Animator with an "isHide" bool; showing sets it
        // false.
        transform.GetChild(0).GetComponent<Animator>().SetBool("isHide", !isSeen);
    }
}
