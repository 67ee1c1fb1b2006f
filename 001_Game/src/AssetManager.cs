/*
 * Loads asset bundles and serves text databases, prefabs and sprites out of them. Init loads the
 * default bundles first and then parses one TextAsset per DBType out of the "db" bundle into
 * dbMap; that order is needed because parsing reads from an already loaded bundle. Bundle files
 * are looked up under the persistent data path. Prefabs come either from a per-type
 * "prefab_<type>" bundle, when the type is listed in prefabBundle, or from the shared "prefab"
 * bundle. The getters return null, or default(T), when an item is missing and do not throw.
 */
using System;
using System.Collections.Generic;
using PriroNix;
using PriroNix.BaseClass;
using PriroNix.Utilities;
using UnityEngine;
using UnityEngine.U2D;

public class AssetManager : Singleton<AssetManager>
{
    private Dictionary<SpriteType, SpriteAtlas> spriteMap = new Dictionary<SpriteType, SpriteAtlas>();
    private Dictionary<DBType, TextAsset> dbMap = new Dictionary<DBType, TextAsset>();

    /// <summary>
    /// Bundles loaded by Init. An entry's enum name, lowercased, is the bundle name, so
    /// BundleType.DB becomes "db", the bundle ParseDefaultAsset reads.
    /// </summary>
    private BundleType[] defaultBundle = new BundleType[]
    {
        BundleType.DB,
    };

    /// <summary>
    /// Prefab types that have their own "prefab_&lt;type&gt;" bundle. While the list is empty,
    /// LoadPrefabBundle loads nothing and GetOriginalPrefab uses the shared "prefab" bundle.
    /// </summary>
    private readonly List<AssetPrefabType> prefabBundle = new List<AssetPrefabType>();

    public AssetManager()
    { }

    public void Init(Action onFinish)
    {
        LoadDefaultBundle();
        ParseDefaultAsset();
        LogAsset();

        PriroNix.Utilities.Util.SafeInvoke(onFinish);
    }

    private string GetAssetRoot(AssetType assetType, AssetRootPath rootType)
    {
        // Default paths point at streaming assets; Cached paths point at persistent data.
        var root = rootType == AssetRootPath.Default ? Application.streamingAssetsPath : Application.persistentDataPath;
        var assetTypeFolder = string.Empty;

        // Only AssetType.DB maps to a folder. Any other type gets an empty folder name, so, for
        // example, an AssetBundle path comes out as root + "//" + name.
        switch (assetType)
        {
            case AssetType.DB:
                assetTypeFolder = "DB";
                break;
        }

        return root + "/" + assetTypeFolder;
    }

    public string GetDefaultAssetPath(AssetType type, string name, bool isManifest = false)
    {
        if (isManifest == false)
            return GetAssetRoot(type, AssetRootPath.Default) + "/" + name;
        else
            return GetAssetRoot(type, AssetRootPath.Default) + "/" + name + ".manifest";
    }

    public string GetCachedAssetPath(AssetType type, string name, bool isManifest = false)
    {
        if (isManifest == false)
            return GetAssetRoot(type, AssetRootPath.Cached) + "/" + name;
        else
            return GetAssetRoot(type, AssetRootPath.Cached) + "/" + name + ".manifest";
    }

    private void LoadDefaultBundle()
    {
        var length = defaultBundle.Length;
        for (int i = 0; i < length; i++)
        {
            if (defaultBundle[i] == BundleType.Prefab)
            {
                LoadPrefabBundle();
            }
            else
            {
                LoadBundle(defaultBundle[i].ToString().ToLower());
            }
        }
    }

    private void LoadPrefabBundle()
    {
        for (int i = 0; i < prefabBundle.Count; i++)
        {
            LoadBundle("prefab_" + prefabBundle[i].ToString().ToLower());
        }
    }

    public void LoadBundle(string bundleName)
    {
        ADV.Asset.LoadBundle(bundleName, GetCachedAssetPath(AssetType.AssetBundle, bundleName));
    }

    public void UnloadBundle(string bundleName)
    {
        ADV.Asset.UnloadBundle(bundleName, false);
    }

    private void ParseDefaultAsset()
    {
        // Casts the integers 0 to count-1 to DBType, so this relies on DBType values running from
        // 0 with no gaps. Dictionary.Add throws on a key that already exists, so a second Init on
        // the same instance fails here.
        var dbCount = Util.GetEnumCount<DBType>();

        for (int i = 0; i < dbCount; i++)
        {
            var type = (DBType) i;
            dbMap.Add(type, GetDBFile("db", type.ToString()));
        }
    }

    private TextAsset GetDBFile(string bundleName, string assetName)
    {
        return ADV.Asset.GetText(bundleName, assetName);
    }

    public GameObject GetOriginalPrefab(string prefabName, AssetPrefabType prefabType)
    {
        if (prefabBundle.Contains(prefabType))
        {
            return ADV.Asset.GetPrefab("prefab_" + prefabType.ToString().ToLower(), prefabName);
        }
        else
        {
            return ADV.Asset.GetPrefab("prefab", prefabName);
        }
    }

    public GameObject GetClonePrefab(string prefabName, Transform Parent, string Name, AssetPrefabType prefabType)
    {
        var prefab = GetOriginalPrefab(prefabName, prefabType);
        if (prefab != null)
        {
            // SetParent with worldPositionStays false keeps the prefab's local position, rotation
            // and scale relative to the new parent.
            var unit = UnityEngine.Object.Instantiate(prefab);
            unit.transform.SetParent(Parent, false);
            unit.name = Name;
            return unit;
        }

        return null;
    }

    public T GetClonePrefab<T>(string prefabName, Transform Parent, string Name, AssetPrefabType prefabType)
    {
        var prefab = GetClonePrefab(prefabName, Parent, Name, prefabType);
        if (prefab != null)
        {
            // GetComponent gives no component if the clone lacks T. A missing prefab returns
            // default(T) without creating anything.
            return prefab.GetComponent<T>();
        }

        return default(T);
    }

    public Sprite GetSprite(SpriteType type, string id)
    {
        // Returns null for any SpriteType that has no atlas registered in spriteMap.
        if (spriteMap.ContainsKey(type))
            return spriteMap[type].GetSprite(id);
        return null;
    }

    public TextAsset GetDB(DBType type)
    {
        if (dbMap.ContainsKey(type))
            return dbMap[type];
        return null;
    }

    private void LogAsset()
    {
        foreach (var item in spriteMap)
        {
            Debug.Log("Parsed SpriteType " + item.Key);
        }
    }
}
