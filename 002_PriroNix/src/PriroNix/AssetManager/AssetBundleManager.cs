/*
 * Keeps Unity asset bundles loaded from files in a dictionary keyed by a caller-chosen name, and
 * returns typed assets from them. Init must run before any other call, because the constructor
 * leaves the dictionary null and every method reads it. LoadBundle and the coroutine
 * LoadBundleAsync both skip a path that does not exist or a name that is already registered. The
 * getters return null for an unknown bundle name, and UnloadBundle removes the entry before
 * unloading the bundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace PriroNix.AssetManager
{
    public class AssetBundleManager
	{
		private Dictionary<string, AssetBundle> bundleList;

        public AssetBundleManager()
        {
			bundleList = null;
        }

        public void Init()
        {
			bundleList = new Dictionary<string, AssetBundle> ();
        }

		public bool LoadBundle(string bundleName, string bundlePath)
		{
			bool returnValue = false;

			// A name that is already registered is refused even when the path differs, so the
			// first bundle loaded under that name stays.
			if (File.Exists (bundlePath) && !bundleList.ContainsKey(bundleName)) {
				AssetBundle bundle = AssetBundle.LoadFromFile (bundlePath);
				if (bundle != null) {
					bundleList.Add (bundleName, bundle);
					returnValue = true;
				}
			}

			return returnValue;
		}

		public IEnumerator LoadBundleAsync(string bundleName, string bundlePath)
		{
			if (File.Exists (bundlePath) && !bundleList.ContainsKey(bundleName)) {
				AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync (bundlePath);
				// The coroutine has to be run through StartCoroutine; yielding the request resumes
				// it once the file has finished loading.
				yield return request;
				AssetBundle bundle = request.assetBundle;
				
				if (bundle != null) {
					bundleList.Add (bundleName, bundle);
				} else {
					// Failure is silent here, so a caller can only tell whether the load worked by
					// checking IsAssetLoaded afterwards.
					yield break;
				}
			}
		}

    	public bool IsAssetLoaded(string bundleName)
    	{
    	    bool returnValue = false;

			if (bundleList.ContainsKey(bundleName))
    	    {
    	        returnValue = true;
    	    }

    	    return returnValue;
    	}

		public bool UnloadBundle(string bundleName, bool unloadLoadedObject)
		{
			bool returnValue = false;

			if (bundleList.ContainsKey(bundleName))
			{
				AssetBundle bundle = bundleList[bundleName];
				bundleList.Remove(bundleName);
				// With unloadLoadedObject true, objects already loaded from the bundle are
				// destroyed as well; with false, they remain in use.
				bundle.Unload (unloadLoadedObject);
				returnValue = true;
			}

			return returnValue;
		}

		public GameObject GetPrefab(string bundleName, string assetName)
		{
			GameObject returnValue = null;

			if (bundleList.ContainsKey(bundleName))
			{
				returnValue = bundleList[bundleName].LoadAsset<GameObject>(assetName);
			}

			return returnValue;
		}

		public Sprite[] GetSprites(string bundleName, string assetName)
		{
			Sprite[] returnValue = null;

			if (bundleList.ContainsKey(bundleName))
			{
				// Returns every Sprite held under the asset, such as all slices of one sliced
				// texture, rather than only the first.
				returnValue = bundleList[bundleName].LoadAssetWithSubAssets<Sprite>(assetName);
			}

			return returnValue;
		}

		public Sprite GetSprite(string bundleName, string assetName)
		{
			Sprite returnValue = null;
			
			if (bundleList.ContainsKey(bundleName))
			{
				returnValue = bundleList[bundleName].LoadAsset<Sprite>(assetName);
			}
			
			return returnValue;
		}

		public TextAsset GetText(string bundleName, string assetName)
		{
			TextAsset returnValue = null;

			if (bundleList.ContainsKey(bundleName))
			{
				returnValue = bundleList[bundleName].LoadAsset<TextAsset>(assetName);
			}

			return returnValue;
		}
    }
}
