using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Reflection;

/// <summary>
/// Shows one news banner at a time, with curr indexing MenuControl newsList. Each enable moves curr
/// on by one, so curr starting at -1 makes the first enable show index 0.
/// </summary>
public class NewsUIControl : MonoBehaviour {
    public Image imgBanner;
    public Sprite defaultSprite;
    System.Type UserDefinedType;
    MethodInfo methodInfo;

    public GameObject imgCheck;

    string newSkipUrls;
    List<string> skipUrl;

    string setClass;
    string setMethod;
    string setParam;
    object[] param;

    bool isDontShow;
    public int curr = -1;

    void Update () {
        
    }

    void OnEnable() {
        curr++;
        Debug.Log(SaveData._current.urlDontShow);
        newSkipUrls = string.Empty;
        isDontShow = false;
        skipUrl = new List<string>();
        if(SaveData._current.urlDontShow == null) {
            ShowBanner();
        } else {
            // Stored entries look like "imgUrl||||yyyy/MM/dd" and are separated by ';'. Only
            // entries dated today are carried into newSkipUrls, so older ones are dropped at the
            // next save.
            string[] dontShowList = SaveData._current.urlDontShow.Split(";"[0]);
            foreach(var o in dontShowList) {
                var s = o.Split(new string[]{ "||||" }, System.StringSplitOptions.RemoveEmptyEntries);
                if(s.Length > 1) {
                    if (System.DateTime.Now.ToString("yyyy/MM/dd") == s[1]) {
                        skipUrl.Add(s[0]);
                        newSkipUrls += o + ";";                        
                    }
                }
            }

            if(MenuControl._current.newsList != null) {
                // The loop runs backwards so RemoveAt never shifts an item that has not been
                // checked yet.
                for(int i = MenuControl._current.newsList.Count - 1; i >= 0; i--) {
                    if (skipUrl.Contains(MenuControl._current.newsList[i].imgUrl)) {
                        MenuControl._current.newsList.RemoveAt(i);
                    }
                }
            }            

            ShowBanner();
        }        
    }

    void ShowBanner() {
        // After the last banner, today's skip list is saved and the panel closes.
        if(curr < MenuControl._current.newsList.Count) {
            isDontShow = false;
            imgCheck.SetActive(false);
            imgBanner.sprite = defaultSprite;
            SetOpenUrlListener(imgBanner.GetComponent<Button>(), MenuControl._current.newsList[curr].url);
            StartCoroutine(GetImage());
        } else {
            SaveData._current.urlDontShow = newSkipUrls;
            SaveLoad.Save();
            transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
        }
    }

    void SetOpenUrlListener(Button btn, string url) {
        btn.onClick.RemoveAllListeners();
        // "func:Class.Method" closes the panel and calls InvokeFromNews("Method") on a new
        // instance of Class. That type must not be abstract, and its method must be non-static
        // with one parameter. Otherwise the click only closes the panel.
        if (url.Contains("func:")){
            url = url.Replace("func:", string.Empty);
            setClass = url.Split("."[0])[0];
            setMethod = url.Split("."[0])[1];
            btn.onClick.AddListener(()=> {
                transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();

                UserDefinedType = Assembly.GetExecutingAssembly().GetType(setClass);
                if (UserDefinedType == null || UserDefinedType.IsAbstract) {
                    return;
                }
                methodInfo = UserDefinedType.GetMethod("InvokeFromNews");
                if (methodInfo == null || methodInfo.IsStatic || methodInfo.GetParameters().Length != 1) {
                    return;
                }
                object o = System.Activator.CreateInstance(UserDefinedType);
                methodInfo.Invoke(o, new object[] {setMethod});
            });
        } else {
            btn.onClick.AddListener(() => {
                AnalyticsHelper.CrossPromoClick(url);
                // A leading "url:" is stripped before opening. Plain links open as they are.
                if (url.Contains("url:")) {
                    url = url.Replace("url:", string.Empty);
                }
                Application.OpenURL(url);
                NextNews();
            });
        }        
    }

    IEnumerator GetImage() {
        imgBanner.color = Color.black;
        imgBanner.preserveAspect = false;
        var www = new WWW(MenuControl._current.newsList[curr].imgUrl);
        yield return www;

        imgBanner.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        imgBanner.color = Color.white;
        imgBanner.preserveAspect = true;
    }

    public void NextNews() {
        if (isDontShow) {
            // Entries use the same format that OnEnable parses, for example
            // "a.png||||2024/01/31;".
            newSkipUrls += MenuControl._current.newsList[curr].imgUrl + "||||" + System.DateTime.Now.ToString("yyyy/MM/dd") + ";";
        }
        curr++;
        ShowBanner();
    }

    public void DontShow() {
        isDontShow = !isDontShow;
        if (isDontShow) {
            imgCheck.SetActive(true);
        } else {
            imgCheck.SetActive(false);
        }
    }

    public void OpenNews() {
        gameObject.SetActive(true);
    }
}
