/*
 * Lays out this object's children as a row of tabs, with the chosen one made larger and tinted
 * blue and the rest drawn smaller and white.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailTabControl : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// An idx outside the child range leaves every tab in the unselected style.
    /// </summary>
    public void ChangeTab(int idx)
    {
        // Running horizontal position; each tab advances it by its width plus 3, e.g. 288 + 3 =
        // 291.
        int x = 0;
        
        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject tab = transform.GetChild(i).gameObject;
            if(i == idx)
            {
                
                tab.GetComponent<RectTransform>().sizeDelta = new Vector2(338.0f, 76.0f);
                tab.GetComponent<Image>().color = new Color(0.0f, 174.0f / 255.0f, 237.0f / 255.0f);
                tab.GetComponent<RectTransform>().anchoredPosition = new Vector2((float)x, 0.0f);
                x += 341;
            }
            else
            {
                tab.GetComponent<RectTransform>().sizeDelta = new Vector2(288.0f, 65.0f);
                tab.GetComponent<Image>().color = Color.white;
                tab.GetComponent<RectTransform>().anchoredPosition = new Vector2((float)x, 0.0f);
                x += 291;
            }
        }
    }
}
