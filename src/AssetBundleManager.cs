using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the game's asset bundles ("prefabs", "particles", ...) and hands out their assets. A
/// bundle comes in variants named definition_type (e.g. "hd_default", "hd_winter"): the
/// definition is the art resolution, the type comes from the current environment. A bundle
/// loaded by its plain name follows the current variant and is swapped by ReloadBundles when the
/// environment changes it; a bundle loaded as "name.variant" keeps that variant. Bundles are read
/// from Resources, one folder per bundle and variant: "AssetBundles/name.variant/asset".
/// </summary>
public class AssetBundleManager
{
    private const string BUNDLE_ROOT = "AssetBundles/";
    private const string DEFAULT_DEFINITION = "hd";
    private const string DEFAULT_TYPE = "default";

    private static AssetBundleManager sInstance = null;

    public static AssetBundleManager instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new AssetBundleManager();
            }
            return sInstance;
        }
    }

    private class LoadedBundle
    {
        public string name;
        public string variant;
        public bool followsCurrentVariant;
        public Dictionary<string, Object> assets = new Dictionary<string, Object>();
    }

    private string mDefinition = DEFAULT_DEFINITION;
    private string mBundleType = DEFAULT_TYPE;
    private bool mInitialized = false;
    private Dictionary<string, LoadedBundle> mBundles = new Dictionary<string, LoadedBundle>();

    /// <summary>
    /// The variant that bundles loaded by their plain name use now.
    /// </summary>
    public string bundleVariant
    {
        get { return mDefinition + "_" + mBundleType; }
    }

    public void SetDefinition(string definition)
    {
        mDefinition = string.IsNullOrEmpty(definition) ? DEFAULT_DEFINITION : definition;
    }

    public void SetBundleType(string bundleType)
    {
        mBundleType = string.IsNullOrEmpty(bundleType) ? DEFAULT_TYPE : bundleType;
    }

    public IEnumerator Initialze()
    {
        mInitialized = true;
        yield break;
    }

    /// <summary>
    /// Loads a bundle, by its plain name ("prefabs", current variant) or as "name.variant".
    /// Loading a loaded bundle again does nothing.
    /// </summary>
    public IEnumerator LoadBundle(string bundle)
    {
        if (!mInitialized)
        {
            yield return Initialze();
        }

        string name = bundle;
        string variant = bundleVariant;
        bool followsCurrentVariant = true;

        int dot = bundle.IndexOf('.');
        if (dot >= 0)
        {
            name = bundle.Substring(0, dot);
            variant = bundle.Substring(dot + 1);
            followsCurrentVariant = false;
        }

        if (!mBundles.ContainsKey(name))
        {
            LoadedBundle loaded = new LoadedBundle();
            loaded.name = name;
            loaded.variant = variant;
            loaded.followsCurrentVariant = followsCurrentVariant;
            mBundles.Add(name, loaded);
        }
        yield break;
    }

    /// <summary>
    /// Swaps every bundle that follows the current variant and was loaded with another one.
    /// Assets taken from the old variant stay as they are; BundleChanged tells their users.
    /// </summary>
    public IEnumerator ReloadBundles()
    {
        foreach (LoadedBundle loaded in mBundles.Values)
        {
            if (loaded.followsCurrentVariant && loaded.variant != bundleVariant)
            {
                loaded.variant = bundleVariant;
                loaded.assets.Clear();
                yield return null;
            }
        }
    }

    public void UnloadBundles()
    {
        mBundles.Clear();
        mInitialized = false;
    }

    /// <summary>
    /// The asset of a loaded bundle, or null when the bundle is not loaded.
    /// </summary>
    public T GetAssetFromBundle<T>(string bundle, string asset) where T : Object
    {
        LoadedBundle loaded;
        if (!mBundles.TryGetValue(bundle, out loaded))
        {
            Debug.LogWarning("Asset bundle not loaded: " + bundle);
            return null;
        }

        Object cached;
        if (!loaded.assets.TryGetValue(asset, out cached) || cached == null)
        {
            cached = Resources.Load<T>(BUNDLE_ROOT + loaded.name + "." + loaded.variant + "/" + asset);
            loaded.assets[asset] = cached;
        }
        return cached as T;
    }

    /// <summary>
    /// True when the bundle is now in another variant than the one its assets were taken from.
    /// A bundle loaded in a fixed variant never changes.
    /// </summary>
    public bool BundleChanged(string bundle, string variantWhenLoaded)
    {
        LoadedBundle loaded;
        if (!mBundles.TryGetValue(bundle, out loaded))
        {
            return true;
        }
        return loaded.followsCurrentVariant && loaded.variant != variantWhenLoaded;
    }
}
