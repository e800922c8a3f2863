/*
 * Downloads a newline-separated list of asset bundle names from BundlesReferences.URL_ASSETBUNDLE,
 * then fetches each bundle in turn through Unity's cache and registers it in
 * BundlesReferences.Bundles. Start drives the sequence: first the list, then GetAsset for each
 * entry. GetAsset sends an HTTP HEAD request to learn the size, then reads a ".ver" file through
 * GetVersion, whose callbacks set bundleVersion and bundleCRC for the cached download. The shared
 * www field holds the most recent request, so Update reports its progress on the bar and size
 * texts. Any failure sets isError, which decides between loading the Splash scene and showing the
 * error panel.
 */
using System.Net;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text;
public class AssetCheck : MonoBehaviour
{
    public Image bar;
    public GameObject pnlError;
    public Text txtDownloadingFile;
    public Text txtProgressDownloaded;
    public Text txtSize;
    private bool isError;
    List<string> availableAsset = new List<string>();
    WWW www;
    int bundleVersion;
    uint bundleCRC;
    StringBuilder sb = new StringBuilder();
    char[] splitters = { '\n' };
    /// <summary>
    /// Byte count from the latest HEAD response, or 0 when that request threw; Update divides it by
    /// 1000000 to show megabytes.
    /// </summary>
    float ContentLength;

    void BundleVersion(int newVer)
    {
        this.bundleVersion = newVer;
    }

    void BundleCRC(uint newCRC)
    {
        this.bundleCRC = newCRC;
    }

    void Update()
    {
        bar.fillAmount = www.progress;
        // The size texts are refreshed only while this URL and version are not in the cache;
        // otherwise they keep their last values.
        if (!Caching.IsVersionCached(www.url, bundleVersion))
        {
            txtProgressDownloaded.gameObject.SetActive(true);
            // Example: ContentLength 2500000 shows "2.50 MB", and at progress 0.4 the downloaded
            // text at the next step shows "1.00 MB".
            sb.Length = 0; sb.Append((ContentLength / 1000000f).ToString("F2")); sb.Append(" MB");
            txtSize.text = sb.ToString();
            sb.Length = 0;
            txtProgressDownloaded.text = (ContentLength / 1000000f * www.progress).ToString("F2") + " MB";
        }
    }

    #region Checker
    /// <summary>
    /// Packs download one after another, and each waits for the previous one to finish. A failed
    /// list fetch or pack download sets isError, so the splash scene loads only when all arrived.
    /// </summary>
    IEnumerator Start()
    {
        isError = false;
        Debug.Log("start");
        bar.fillAmount = 0;
        // Waiting here fills availableAsset before the loop reads its count.
        yield return StartCoroutine(GetBundleToDownload());
        for (int i = 0; i < availableAsset.Count; i++)
        {
            txtDownloadingFile.text = "Downloading File (" + (i + 1) + "/" + availableAsset.Count + ")";
            Debug.Log(availableAsset[i]);
            yield return StartCoroutine(GetAsset(availableAsset[i]));
        }
        // isError is cleared only at the start, so one failed pack still lets the remaining packs
        // download, and the panel appears after the loop.
        if (!isError)
        {
            SceneManager.LoadScene("Splash");
        }
        else
        {
            pnlError.SetActive(true);
        }
    }

    public void ReloadScene()
    {
        // Retry entry point: it loads the scene named loadingScene.
        SceneManager.LoadScene("loadingScene");
    }

    public IEnumerator GetBundleToDownload() {
        Debug.Log("download list");

        www = new WWW(BundlesReferences.URL_ASSETBUNDLE + "CRC/AssetBundles.list");
        
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            isError = true;
        }

        // Runs even when the request set isError, building the list from whatever text came back.
        // Empty entries are dropped, so "a\n\nb\n" yields two names, but a trailing '\r' from CRLF
        // line ends would stay on each name.
        availableAsset = new List<string>(www.text.Split(splitters, System.StringSplitOptions.RemoveEmptyEntries));
    }

    public IEnumerator GetVersion(string bdl, System.Action<int> callBack, System.Action<uint> callBack2)
    {
        // For an empty name no request is made and neither callback runs, so bundleVersion and
        // bundleCRC keep the previous pack's values.
        if (bdl != string.Empty)
        {
            www = new WWW(BundlesReferences.URL_ASSETBUNDLE + "CRC/" + bdl + ".ver");

            yield return www;

            Debug.Log(www.text);
            // The text must be "version;crc", for example "3;12345" gives version 3 and CRC 12345;
            // a missing part or a non-number makes the parse throw.
            callBack(System.Int32.Parse(www.text.Split(';')[0]));
            callBack2(System.UInt32.Parse(www.text.Split(';')[1]));
        }
    }

    public IEnumerator GetAsset(string url) {

        // LoadFromCacheOrDownload relies on the cache being ready, so this yields one frame at a
        // time until it is.
        while (!Caching.ready)
        {
            yield return null;
        }

        // GetResponse waits for the server's answer; only the headers are used, to read the
        // content length.
        WebRequest req = WebRequest.Create(BundlesReferences.URL_ASSETBUNDLE + url);
        req.Method = "HEAD";
        try
        {
            using (WebResponse resp = req.GetResponse())
            {
                float.TryParse(resp.ContentLength.ToString(), out ContentLength);
            }
        }
        catch (WebException)
        {
            ContentLength = 0;
        }

        yield return StartCoroutine(GetVersion(url, BundleVersion, BundleCRC));
        
        // 5 * 24 * 3600 is 432000 seconds, five days.
        Caching.expirationDelay = 5 * 24 * 3600;

        // A version of 0 falls back to version 1, and a CRC of 0 calls the overload that takes no
        // CRC.
        if (this.bundleVersion != 0)
        {
            if (this.bundleCRC != 0)
            {
                www = WWW.LoadFromCacheOrDownload(BundlesReferences.URL_ASSETBUNDLE + url, bundleVersion, bundleCRC);
            }
            else
                www = WWW.LoadFromCacheOrDownload(BundlesReferences.URL_ASSETBUNDLE + url, bundleVersion);
        }
        else {
            www = WWW.LoadFromCacheOrDownload(BundlesReferences.URL_ASSETBUNDLE + url, 1);
        }

        yield return www;

        // The pack counts as failed when the request reports an error or the data does not load as
        // an AssetBundle.
        if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
        {
            isError = true;
            yield break;
        }

        // Registered under the bundle's own name, not its URL. A later pack with the same name
        // replaces the earlier entry.
        BundlesReferences.Bundles[www.assetBundle.name] = www.assetBundle;

        Debug.Log(url + " done");

    }
    #endregion
}
