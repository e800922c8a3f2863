/*
 * Holds every loaded AssetBundle in a static dictionary keyed by bundle name and offers helpers to
 * find and load assets from it. Assets are found three ways: by scanning all bundles for an asset
 * name, by exact bundle name, or through a BundleList group whose entries give bundle names and
 * Resources folders. The OnBundle and OnExactBundle variants look in Resources under the group's
 * folders first and then in the bundles. The filtering loops keep only objects whose runtime type
 * equals T exactly, so subclasses of T are left out. The static temp fields are overwritten by
 * each group lookup.
 */
using UnityEngine;
using System.Collections.Generic;

public class BundlesReferences : MonoBehaviour
{
    public static int bundleAvailableCount;
    public static string URL_ASSETBUNDLE = "https://patch.example/patch/android/";
    /// <summary>
    /// Filled by AssetCheck with each downloaded bundle under its name; a later bundle with the
    /// same name replaces the earlier one.
    /// </summary>
    public static Dictionary<string, AssetBundle> Bundles = new Dictionary<string, AssetBundle>();

    private static Bundle[] tempBundles;
    private static Bundle[] tempContainer;
    private static Object data;

    /// <summary>
    /// Returns the first bundle in dictionary enumeration order that contains the name, or null
    /// when none does.
    /// </summary>
    public static AssetBundle LookForAsset(string assetName)
    {
        foreach (AssetBundle bundle in Bundles.Values)
        {
            if (bundle.Contains(assetName))
            {
                return bundle;
            }
        }
        return null;
    }

    public static AssetBundle LookForExactBundle(string bundleName)
    {
        if (Bundles.ContainsKey(bundleName))
        {
            return Bundles[bundleName];
        }
        return null;
    }

    public static AssetBundle LookForBundle(string bundleGroupName, string AssetName)
    {
        tempBundles = BundleList.GetBundles(bundleGroupName);
        // A group that BundleList cannot find returns null, so the loop runs zero times and the
        // result is null.
        for (int i = 0; tempBundles != null && i < tempBundles.Length; i++)
        {
            if (Bundles.ContainsKey(tempBundles[i].name))
            {
                if (Bundles[tempBundles[i].name].Contains(AssetName))
                {
                    return Bundles[tempBundles[i].name];
                }
            }
        }
        return null;
    }

    public static T[] LoadAllAssetOnBundleGroup<T>(string bundleGroupName) where T : Object
    {
        List<T> allAsset = new List<T>();
        tempBundles = BundleList.GetBundles(bundleGroupName);
        for (int i = 0; tempBundles != null && i < tempBundles.Length; i++)
        {
            if (Bundles.ContainsKey(tempBundles[i].name))
            {
                Object[] objs = Bundles[tempBundles[i].name].LoadAllAssets();
                for (int j = 0; j < objs.Length; j++)
                {
                    // Exact type equality, so an asset of a type derived from T is skipped.
                    if (objs[j].GetType() == typeof(T))
                    {
                        allAsset.Add(objs[j] as T);
                    }
                }
            }
        }
        return allAsset.ToArray();
    }

    public static T LoadAsset<T>(string assetName) where T : Object
    {
        AssetBundle bundle = LookForAsset(assetName);
        if (bundle != null)
        {
            return bundle.LoadAsset<T>(assetName);
        }
        return null;
    }

    public static T[] LoadAllAsset<T>(string assetName) where T : Object
    {
        AssetBundle bundle = LookForAsset(assetName);
        if (bundle != null)
        {
            return bundle.LoadAllAssets<T>();
        }
        return null;
    }

    public static Object LoadAsset(string assetName)
    {
        AssetBundle bundle = LookForAsset(assetName);
        if (bundle != null)
        {
            return bundle.LoadAsset(assetName);
        }
        return null;
    }

    public static Object[] LoadAllAsset(string assetName)
    {
        AssetBundle bundle = LookForAsset(assetName);
        if (bundle != null)
        {
            return bundle.LoadAllAssets();
        }
        return null;
    }

    public static Object LoadAssetOnBundle(string bundleName,string assetName)
    {
        // Resources take priority; the bundles are searched only when no group folder yields the
        // asset.
        Object obj = LoadAssetFromResources(bundleName, assetName);

        if (obj != null)
        {
            return obj;
        }

        AssetBundle bundle = LookForBundle(bundleName, assetName);
        if (bundle != null)
        {
            return bundle.LoadAsset(assetName);
        }
        return null;
    }

    public static Object LoadAssetOnExactBundle(string bundleName, string assetName)
    {
        Object obj = LoadAssetFromResources(bundleName, assetName);

        if (obj != null)
        {
            return obj;
        }

        AssetBundle bundle = LookForExactBundle(bundleName);
        if (bundle != null)
        {
            return bundle.LoadAsset(assetName);
        }
        return null;
    }

    public static T[] LoadAllAssetOnExactBundle<T>(string bundleName) where T : Object
    {
        List<T> allAsset = new List<T>();

        // This result is already filtered to type T and is never null, so the check and filter
        // below change nothing.
        Object[] dataResources = LoadAllAssetFromResources<T>(bundleName);
        if (dataResources != null)
        {
            for (int i = 0; i < dataResources.Length; i++)
            {
                if (dataResources[i].GetType() == typeof(T))
                    allAsset.Add(dataResources[i] as T);
            }
        }

        AssetBundle bundle = LookForExactBundle(bundleName);
        if (bundle != null)
        {
            Object data;
            // The loop keeps only objects whose runtime type equals T exactly.
            T[] objs = bundle.LoadAllAssets<T>();
            for (int i = 0; i < objs.Length; i++)
            {
                data = objs[i];
                if (data.GetType() == typeof(T))
                {
                    allAsset.Add(data as T);
                }
            }
        }

        return allAsset.ToArray();
    }

    public static T[] LoadAllAssetOnBundle<T>(string bundleName) where T : Object
    {
        List<T> allAsset = new List<T>();

        // The variable is reused below for the group bundles' assets, so Resources and bundle
        // copies of the same asset can both appear.
        Object[] data = LoadAllAssetFromResources<T>(bundleName);
        if (data != null)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i].GetType() == typeof(T))
                    allAsset.Add(data[i] as T);
            }
        }

        data = LoadAllAssetOnBundleGroup<T>(bundleName);

        if (data != null)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i].GetType() == typeof(T))
                    allAsset.Add(data[i] as T);
            }
        }

        return allAsset.ToArray();
    }

    /// <summary>
    /// Example: first of length 2 and second of length 3 make first length 5, with second copied
    /// into indexes 2 to 4.
    /// </summary>
    public static void AppendSecondArrayToFirst<T>(ref T[]first, T[]second)
    {
        int oldLength = first.Length;
        System.Array.Resize<T>(ref first, first.Length + second.Length);
        System.Array.Copy(second, 0, first, oldLength, second.Length);
    }

    public static Object LoadAssetFromResources(string bundleName, string assetName)
    {
        tempContainer = BundleList.GetBundles(bundleName);

        if (tempContainer != null)
        {
            for (int i = 0; i < tempContainer.Length; i++)
            {
                // The path is the folder joined directly to the name up to its first dot, so
                // folder "UI/" and "icon.png" load "UI/icon"; the folder must end with a slash.
                data = Resources.Load(tempContainer[i].folder + assetName.Split('.')[0]);
                if (data != null)
                {
                    return data;
                }
            }
        }
        return null;
    }

    public static T[] LoadAllAssetFromResources<T>(string bundleName) where T : Object
    {
        List<T> allAsset = new List<T>();

        tempContainer = BundleList.GetBundles(bundleName);

        if (tempContainer != null)
        {
            for (int i = 0; i < tempContainer.Length; i++)
            {
                // Loads every object under each group folder, then keeps those whose type equals
                // T.
                Object[] datas = Resources.LoadAll(tempContainer[i].folder);
                if (datas != null)
                {
                    for (int j = 0; j < datas.Length; j++)
                    {
                        if (datas[j].GetType() == typeof(T))
                            allAsset.Add(datas[j] as T);
                    }
                }
            }
        }

        return allAsset.ToArray();
    }

}
