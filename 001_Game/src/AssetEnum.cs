/// <summary>
/// Only DB has a folder of its own under the asset root.
/// </summary>
public enum AssetType
{
    AssetBundle,
    DB,
}

/// <summary>
/// Default is under streaming assets, Cached under persistent data.
/// </summary>
public enum AssetRootPath
{
    Default,
    Cached,
}

/// <summary>
/// The lower-cased name is the bundle name: DB loads "db"; Prefab loads one bundle per
/// AssetPrefabType listed in AssetManager.
/// </summary>
public enum BundleType
{
    DB,
    Prefab,
}

public enum AssetPrefabType
{
}

public enum SpriteType
{
}

/// <summary>
/// Values run from zero without gaps, one per balance table; the name is the asset name in the
/// "db" bundle.
/// </summary>
public enum DBType
{
    Counter,
    TrainStation,
    RocketStation,
    CounterMilestone,
    StationMilestone,
}
