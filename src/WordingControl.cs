/*
 * Fills a UI Text with localized wording and offers static helpers that return localized strings
 * by code. The language comes from SaveData._current.lang: 0 and 2 use the en text, 1 the id text,
 * and 3 the vn text, and the [E] marker becomes a line break. Lookups go through
 * LocalizationControl, which loads its word set on first use.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class WordingControl : MonoBehaviour {

    public string code;
    public bool iosAlt = false;
    public string iosCode;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Runs each time the object is enabled, so the text follows the current language. Without a
    /// Text component it does nothing, and a missing word or a lang outside 0 to 3 leaves the text
    /// unchanged.
    /// </summary>
    void OnEnable(){
        if(this.GetComponent<Text>() == null){
            return;
        }

        LocalizationItem item = LocalizationControl.GetWord(code);
        if(item != null){
            if(SaveData._current.lang == 0){
                // Here Trim runs before Replace, so a trailing [E] survives as a trailing line
                // break, whereas the static helpers trim it away.
                this.GetComponent<Text>().text = item.en.Trim().Replace("[E]", "\n");
            }
            if(SaveData._current.lang == 1){
                this.GetComponent<Text>().text = item.id.Trim().Replace("[E]", "\n");
            }
            if(SaveData._current.lang == 2){
                this.GetComponent<Text>().text = item.en.Trim().Replace("[E]", "\n");
            }
            if(SaveData._current.lang == 3){
                this.GetComponent<Text>().text = item.vn.Trim().Replace("[E]", "\n");
            }
        }
    }

    /// <summary>
    /// Returns English when SaveData._current is null, and the literal wordsnotfound for a null
    /// code, an unknown code, or a lang outside 0 to 3.
    /// </summary>
    public static string GetLocalizedString(string code){
        if(code != null){
            LocalizationItem item = LocalizationControl.GetWord(code);
            if(item != null){
                if(SaveData._current == null){
                    return item.en.Replace("[E]", "\n").Trim();
                }
                if(SaveData._current.lang == 0){
                    return item.en.Replace("[E]", "\n").Trim();
                }
                if(SaveData._current.lang == 1){
                    return item.id.Replace("[E]", "\n").Trim();
                }
                if(SaveData._current.lang == 2){
                    return item.en.Replace("[E]", "\n").Trim();
                }
                if(SaveData._current.lang == 3){
                    return item.vn.Replace("[E]", "\n").Trim();
                }
            }
        }
        return "wordsnotfound";
    }

    public static string GetLocalizedStringLocal(string code){
        if(code != null){
            LocalizationItem item = LocalizationControl.GetWordLocal(code);
            if(item != null){
                if(SaveData._current.lang == 0){
                    return item.en.Replace("[E]", "\n").Trim();
                }
                if(SaveData._current.lang == 1){
                    return item.id.Replace("[E]", "\n").Trim();
                }
                if(SaveData._current.lang == 2){
                    return item.en.Replace("[E]", "\n").Trim();
                }
                if(SaveData._current.lang == 3){
                    return item.vn.Replace("[E]", "\n").Trim();
                }
            }
        }
        return "wordsnotfound";
    }

    /// <summary>
    /// Maps lang to a two-letter code: 3 gives vi, while 0, 2 and any other value give en.
    /// </summary>
    public static string GetLanguageCode(){
                if(SaveData._current.lang == 0){
                    return "en";
                }
                if(SaveData._current.lang == 1){
                    return "id";
                }
                if(SaveData._current.lang == 2){
                    return "en";
                }
                if(SaveData._current.lang == 3){
                    return "vi";
                }
                return "en";
    }

}
