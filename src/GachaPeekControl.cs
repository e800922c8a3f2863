/*
 * Fills a preview panel with the possible contents of one gacha entry each time the panel is
 * enabled. The static id and isSelector are read in OnEnable to pick the entry and its wording, so
 * they have to be set before the panel is activated. Entries with heroes are drawn as hero cards
 * showing rarity, type and stars; otherwise item cards are drawn, and tapping one opens the item
 * detail panel for that item.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaPeekControl : MonoBehaviour
{
    public GameObject container;
    public GameObject template;
    public GameObject templateItem;
    public Text txtName;
    public Text txtNoteSelector;
    public Image imgName;

    /// <summary>
    /// True when the shown entry lists heroes; it picks the note text at the end of OnEnable.
    /// </summary>
    bool isHero;

    /// <summary>
    /// Used as an index into gachaList.details.details, not matched against an id field.
    /// </summary>
    public static int id;
    public static bool isSelector;

    void Start()
    {

    }

    void Update()
    {
    }

    void OnEnable()
    {
        // Clears cards left from the previous opening, keeping the first two children.
        for (var i = container.transform.childCount - 1; i > 1; i--)
        {
            Destroy(container.transform.GetChild(i).gameObject);
        }

        Debug.Log(id);
        var gacha = MenuControl._current.gachaList.details.details[id];
        Debug.Log(gacha.name);
        // Title and icon differ between selector and regular entries; an icon missing from
        // itemIcons falls back to the 00 entry.
        txtName.text = isSelector ? WordingControl.GetLocalizedString("UI_PVP_PEEK_04") : WordingControl.GetLocalizedString("UI_PVP_PEEK_05");

        if (MenuControl._current.itemIcons.ContainsKey(isSelector ? gacha.iconSelector : gacha.iconGacha))
        {
            imgName.sprite = MenuControl._current.itemIcons[isSelector ? gacha.iconSelector : gacha.iconGacha];
        }
        else
        {
            imgName.sprite = MenuControl._current.itemIcons["00"];
        }

        // A non-empty heroes array is used first; otherwise items is read.
        if (gacha.heroes != null && gacha.heroes.Length > 0)
        {
            isHero = true;

            // Content width is 250 per card, so 4 heroes need 1000 units.
            container.GetComponent<RectTransform>().sizeDelta = new Vector2(250 * gacha.heroes.Length, 400);

            for (var i = 0; i < gacha.heroes.Length; i++)
            {
                var item = Instantiate(template);
                item.transform.SetParent(container.transform);
                item.transform.localEulerAngles = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(1f * i * 250, 0f);

                Debug.Log(gacha.heroes[i].code);
                var data = MenuControl._current.charTemplate.GetCharByCode(gacha.heroes[i].code);

                // Rarity and type values are used directly as indices into the sprite arrays.
                item.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)data.rarity];
                if (MenuControl._current.charIcon.ContainsKey(data.icon))
                {
                    item.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[data.icon];
                }
                else
                {
                    item.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
                }
                item.transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)data.tipe];

                // Shows the first data.star of the five star objects, so 3 stars shows stars 0 to
                // 2.
                for (var j = 0; j < 5; j++)
                {
                    if (j < data.star)
                    {
                        item.transform.GetChild(2).GetChild(j).gameObject.SetActive(true);
                    }
                    else
                    {
                        item.transform.GetChild(2).GetChild(j).gameObject.SetActive(false);
                    }
                }

                item.SetActive(true);
            }
        }
        else
        {
            isHero = false;
            // Width allows 250 per item while cards are spaced 220 apart, so 4 items get 1000
            // units and the last card starts at 660.
            container.GetComponent<RectTransform>().sizeDelta = new Vector2(250 * gacha.items.Length, 400);
            for (var i = 0; i < gacha.items.Length; i++)
            {
                var item = Instantiate(templateItem);
                item.transform.SetParent(container.transform);
                item.transform.localEulerAngles = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(1f * i * 220, 0f);

                // Item codes split on a semicolon: the first part finds the item template, and an
                // optional second part is a count shown only when above zero, so X;3 shows 3 while
                // X or X;0 shows nothing. int.Parse throws if that part is not a number.
                var item2 = gacha.items[i].code.Split(';');
           
                var data = MenuControl._current.itemTemplate.GetItemByCode(item2[0]);

                item.transform.GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemRarityBGs[(int)data.rarity];
                item.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons[data.icon];
                if (item2.Length > 1 && int.Parse(item2[1]) > 0)
                {
                    item.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "" + item2[1];
                }
                else
                {
                    item.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = string.Empty;
                }

                // Existing listeners are removed first, so the button runs only the detail call
                // for this item.
                SetItemDetailListener(item.transform.GetChild(0).GetChild(0).GetComponent<Button>(), item2[0]);
                item.SetActive(true);
            }
        }

        Debug.Log("isHero" + isHero + " isselecto " + isSelector);
        txtNoteSelector.gameObject.SetActive(true);
        // Four note texts, one for each combination of selector and hero entry.
        if (isSelector)
        {
            if (isHero)
            {
                txtNoteSelector.text = WordingControl.GetLocalizedString("UI_HEROSHOP_PEEK_05");
            }
            else
            {
                txtNoteSelector.text = WordingControl.GetLocalizedString("UI_HEROSHOP_PEEK_04");
            }
        }
        else
        {
            if (isHero)
            {
                txtNoteSelector.text = WordingControl.GetLocalizedString("UI_HEROSHOP_PEEK_02");
            }
            else
            {
                txtNoteSelector.text = WordingControl.GetLocalizedString("UI_HEROSHOP_PEEK_03");
            }

        }
    }

    void SetItemDetailListener(Button btn, string code)
    {
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            MenuControl._current.pnlItemDetail.GetComponent<ItemDetailControl>().OpenDetail(code);
        });
    }

}
