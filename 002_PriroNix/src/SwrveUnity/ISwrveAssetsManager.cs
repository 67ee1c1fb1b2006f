using System; 
using System.Collections;
using System.Collections.Generic;

namespace SwrveUnity {

public interface ISwrveAssetsManager {
    string CdnImages {get;set;}
    string CdnFonts {get;set;}
    HashSet<string> AssetsOnDisk {get;set;}
    
#if SWRVE_ANDROID || UNITY_ANDROID || SWRVE_IOS || UNITY_IOS || SWRVE_UNITY_EDITOR
    IEnumerator DownloadAssets(HashSet<SwrveAssetsQueueItem> assetsQueue, Action callBack);
#endif

}
}
