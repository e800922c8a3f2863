/*
 * Shows reward popups one at a time from a queue. ItemGetPopUp only adds a PopupDetail to the
 * queue. Open takes the first entry, fills the texts and icon through SetPopUp, removes that entry
 * and activates the popup, or hides the popup when the queue is empty. closeMenu reopens the popup
 * while entries remain, so each close moves on to the next reward until none are left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemGetPopupController : MonoBehaviour
{
    public Text titleText;
    public Text itemName;
    public Text PopUpMessage;
    public Text quantityText;
    public GameObject popUpIcon;
    public bool isMultiple;
    public List<PopupDetail> queue;
    void Awake()
    {
        
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void ItemGetPopUp(string itemType,  int amount, bool isMail)
    {
        Debug.Log("di add cok" + itemType + amount);
        // Creates the list on first use so entries can be added before anything else sets it up.
        if (queue == null)
        {
            queue = new List<PopupDetail>();
        }
        queue.Add(new PopupDetail(itemType, amount, isMail));
    }

    /// <summary>
    /// Chooses the title, icon and display name by testing itemType for substrings in a fixed
    /// order, so the first matching branch wins. For example, a type containing both ENERGY and
    /// CASH takes the CASH branch.
    /// </summary>
    public void SetPopUp(string itemType, int amount, bool isMail)
    {
        string itemCode = string.Empty;
        if (itemType.Contains("KOKO") || itemType.Contains("COCO"))
        {
            titleText.text = WordingControl.GetLocalizedString("POPUP_ACQ_02");
            popUpIcon.GetComponent<Image>().sprite = MenuControl._current.itemIcons["IC_UI_cocho"];
            itemCode = WordingControl.GetLocalizedString("UI_MAIL_05");
        }
        else if (itemType.Contains("GUNDU") || itemType.Contains("CASH")
            || itemType.Contains("MARBLE"))
        {
            titleText.text = WordingControl.GetLocalizedString("POPUP_ACQ_03");
            popUpIcon.GetComponent<Image>().sprite = MenuControl._current.itemIcons["IC_UI_gundu"];
            itemCode = WordingControl.GetLocalizedString("UI_MAIL_04");
        }
        else if (itemType.Contains("ENERGY") || itemType.Contains("STAMINA"))
        {
            titleText.text = WordingControl.GetLocalizedString("POPUP_ACQ_04");
            popUpIcon.GetComponent<Image>().sprite = MenuControl._current.itemIcons["IC_UI_energy"];
            itemCode = WordingControl.GetLocalizedString("UI_MAIL_03");
        }
        else if (itemType.Contains("HEROSLOT"))
        {
            // The hero slot, item slot and friend point branches share one title key and differ
            // only in icon and name.
            titleText.text = WordingControl.GetLocalizedString("POPUP_ACQ_05");
            popUpIcon.GetComponent<Image>().sprite = MenuControl._current.itemIcons["expand_hero"];
            itemCode = WordingControl.GetLocalizedString("UI_SHOP_14");
        }
        else if (itemType.Contains("ITEMSLOT"))
        {
            titleText.text = WordingControl.GetLocalizedString("POPUP_ACQ_05");
            popUpIcon.GetComponent<Image>().sprite = MenuControl._current.itemIcons["inventory_slot"];
            itemCode = WordingControl.GetLocalizedString("UI_SHOP_15");
        }
        else if (itemType.Contains("FRIENDPT"))
        {
            titleText.text = WordingControl.GetLocalizedString("POPUP_ACQ_05");
            popUpIcon.GetComponent<Image>().sprite = MenuControl._current.itemIcons["IC_UI_FP"];
            itemCode = WordingControl.GetLocalizedString("UI_MAIL_02");
        }
        else
        {
            // Unmatched types are looked up as item codes. If no item is found, a fallback icon
            // and title are used and itemCode stays empty, so the name line is blank.
            Item item = MenuControl._current.itemTemplate.GetItemByCode(itemType);
            if (item != null)
            {
                titleText.text = WordingControl.GetLocalizedString("POPUP_ACQ_01");
                popUpIcon.GetComponent<Image>().sprite = MenuControl._current.itemIcons[item.icon];
                itemCode = item.nama.ToString();
            }
            else
            {
                popUpIcon.GetComponent<Image>().sprite = MenuControl._current.itemIcons["premiumgundu0"];
                titleText.text = WordingControl.GetLocalizedString("POPUP_ACQ_07");
            }
        }

        itemName.text = itemCode;
        // Amounts of zero or below are shown as 1, and #,0 adds group separators in the current
        // culture; for example, 12500 shows as 12,500 under an English culture. Mail rewards get a
        // different closing phrase.
        if (isMail)
            PopUpMessage.text = string.Format("{0:#,0}", ((amount <= 0) ? 1 : amount)) + " " + itemCode + " " + WordingControl.GetLocalizedString("POPUP_ACQ_08");
        else
            PopUpMessage.text = string.Format("{0:#,0}", ((amount <= 0) ? 1 : amount)) + " " + itemCode + " " + WordingControl.GetLocalizedString("POPUP_ACQ_09");
    }

    public void Open()
    {
        Debug.Log ("OPEN POPUP count " + queue.Count);
        if (queue.Count > 0)
        {
            // SetPopUp has to run before Pop because it reads queue[0], which Pop then removes.
            SetPopUp(queue[0].kode, queue[0].amount, queue[0].isMail);
            Pop();
            this.gameObject.SetActive(true);

        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    void Pop()
    {
        Debug.Log ("POPOPOPOPO");
        queue.RemoveAt(0);
    }

    /// <summary>
    /// Runs when the popup is dismissed: it shows the next queued entry if there is one and
    /// otherwise hides the popup.
    /// </summary>
    public void closeMenu()
    {
        Debug.Log ("CLOSE POPUP count " + queue.Count);
        if (queue.Count > 0)
        {
            Open();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// One queued reward: the item type or code, the amount, and whether it came from mail.
    /// </summary>
    [System.Serializable]
    public class PopupDetail
    {
        public string kode;
        public int amount;
        public bool isMail;

        public PopupDetail(string kode, int amount, bool isMail)
        {
            this.kode = kode;
            this.amount = amount;
            this.isMail = isMail;
        }
    }
}
