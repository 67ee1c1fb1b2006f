/*
 * JSON shapes read with JsonUtility, where HeaderData lists the downloadable asset bundles, each
 * with asset and manifest URLs and sizes in bytes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PriroNix;
using PriroNix.Utilities;
using System.Net.NetworkInformation;

[Serializable]
public class HeaderData
{
    public OnlineAsset[] assets;
}

[Serializable]
public class OnlineAsset
{
    public string assetURL;
    public string manifestURL;
    public long assetSize;
    public long manifestSize;
}

[Serializable]
public class InitialFilesToCopy
{
    public List<string> files;
}
