/*
 * Keeps one HP bar overlay pinned above a hero every frame and shows the hero's fill, level and
 * buff icons. Prepare binds the hero and sets isReady. Until then Update does nothing. Afterwards
 * each frame converts the hero's world position to canvas coordinates, the same way GameUIControl
 * places damage text, then sets the fill from hpPct, refreshes the buff slots and writes the level
 * from HeroControl. Shared state is read from GameUIControl._current and GameControl._current.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPBarControl : MonoBehaviour {

    public bool isReady = false;

    public bool isDebug = false;

    public float height;

    public GameObject hero;

    public GameObject pnlHPBar;

    public GameObject pnlBuff;

    public Text txtLevel;

    RectTransform canvas;

    /// <summary>
    /// Fill fraction for the bar image; Image.fillAmount clamps it to 0..1.
    /// </summary>
    public float hpPct = 1;

    Vector2 viewportPoint;

    Vector3 cameraPos;

    // Use this for initialization
    void Start () {
        pnlHPBar = GameUIControl._current.pnlHp;

        canvas = transform.GetComponentInParent<Canvas>().gameObject.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update () {
        // Bars created by CreateHPBar stay idle until Prepare supplies a hero.
        if (!isReady) return;

        cameraPos = GameUIControl._current.mainCamera.WorldToViewportPoint(hero.transform.position + new Vector3(0f, 2f, 0f));
        cameraPos.x *= canvas.sizeDelta.x;
        cameraPos.y *= canvas.sizeDelta.y;
        cameraPos.x -= canvas.sizeDelta.x *canvas.pivot.x;
        cameraPos.y -= canvas.sizeDelta.y * canvas.pivot.y;

        if (isDebug)
        {
            Debug.Log(Screen.currentResolution);
            Debug.Log(Screen.height);
            Debug.Log(Screen.width);
            Debug.Log(GameUIControl._current.mainCamera.WorldToScreenPoint(hero.transform.position + new Vector3(0f, 2f, 0f)));
            Debug.Log(GameUIControl._current.mainCamera.WorldToViewportPoint(hero.transform.position + new Vector3(0f, 2f, 0f)));

            Debug.Log(pnlHPBar.GetComponent<RectTransform>().InverseTransformPoint(GameUIControl._current.mainCamera.WorldToScreenPoint(hero.transform.position + new Vector3(0f, 2f, 0f))));
            Debug.Log(pnlHPBar.GetComponent<RectTransform>().InverseTransformPoint(GameUIControl._current.mainCamera.WorldToViewportPoint(hero.transform.position + new Vector3(0f, 2f, 0f))));
        }

        GetComponent<RectTransform>().anchoredPosition3D = new Vector3(cameraPos.x, cameraPos.y, 0f);

        // Relies on child order: the fifth child must be the fill Image.
        transform.GetChild(4).GetComponent<Image>().fillAmount = hpPct;

        ShowBuff();

        txtLevel.text = hero.GetComponent<HeroControl>().level.ToString();
    }

    public void Prepare(GameObject hero, float height, bool isProta)
    {
        pnlHPBar = GameUIControl._current.pnlHp;
        this.hero = hero;
        this.height = height;
        isReady = true;

        // This recolours only this bar, so each bar keeps the colour of its own Prepare call.
        if (isProta)
        {
            // Byte channel values divided by 255 give Color's 0..1 range.
            GetComponent<Image>().color = new Color(142f / 255f, 237f / 255f, 20f / 255f);
        }
        else
        {
            GetComponent<Image>().color = new Color(255f / 255f, 42f / 255f, 0f / 255f);
        }
    }

    /// <summary>
    /// Each child of pnlBuff is a fixed slot. Slot i shows buffOn[i] and slots past the buff count
    /// are hidden. When there are more buffs than slots, the extra buffs get no icon.
    /// </summary>
    public void ShowBuff()
    {
        GameObject pnl = null;

        for (int i = 0; i < pnlBuff.transform.childCount; i++)
        {
            pnl = pnlBuff.transform.GetChild(i).gameObject;
            if (i >= hero.GetComponent<HeroControl>().buffOn.Count)
            {
                pnl.SetActive(false);
            }
            else
            {
                pnl.SetActive(true);

                // If the buff code is unknown, the slot keeps whatever sprite it already had.
                if (GameControl._current.buffList.GetBUffByCode(hero.GetComponent<HeroControl>().buffOn[i].buffCode) != null)
                {
                    if (GameControl._current.buffIcons.ContainsKey(GameControl._current.buffList.GetBUffByCode(hero.GetComponent<HeroControl>().buffOn[i].buffCode).icon))
                    {
                        pnl.GetComponent<Image>().sprite = GameControl._current.buffIcons[GameControl._current.buffList.GetBUffByCode(hero.GetComponent<HeroControl>().buffOn[i].buffCode).icon];
                    } else
                    {
                        // Falls back to the "00" icon when the buff's icon key is not in
                        // buffIcons; that key must exist or the lookup throws.
                        pnl.GetComponent<Image>().sprite = GameControl._current.buffIcons["00"];
                    }
                }

                // Buffs with under 3 seconds left blink through the "isDying" animator bool;
                // instance buffs are excluded whatever their remaining time.
                if (hero.GetComponent<HeroControl>().buffOn[i].durRemaining < 3f && !hero.GetComponent<HeroControl>().buffOn[i].isInstance)
                {
                    pnl.GetComponent<Animator>().SetBool("isDying",true);
                }
                else
                {
                    pnl.GetComponent<Animator>().SetBool("isDying", false);
                }
            }
        }
    }
}
