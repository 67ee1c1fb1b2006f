/*
 * Caches prefabs loaded from the Prefab folder under Resources, keyed by their path, and
 * instantiates copies of them on demand. Init must run first, because it creates the cache.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PriroNix.Utilities
{
	public class PrefabManager
	{
		Dictionary<string, UnityEngine.GameObject> prefabList;

		public PrefabManager()
		{
			
		}

		public void Init()
		{
			prefabList = new Dictionary<string, GameObject>();
		}

		public void LoadPrefab(string path)
		{
			if(!prefabList.ContainsKey(path))
			{
				GameObject prefab = Resources.Load<GameObject>("Prefab/" + path);
				if (prefab != null)
				{
				    prefabList.Add(path, prefab);
				}
			}
		}

		public GameObject GetPrefab(string path)
		{
			LoadPrefab(path);
			// When the load fails the path is never added, so the indexer throws
			// KeyNotFoundException.
			return prefabList[path];
		}

		// Parent = gameobject lain, kalo gak dikasih buat di root aja
		public GameObject GetClone(string path, Transform Parent = null, string Name = "")
		{
			GameObject returnValue = GameObject.Instantiate(GetPrefab(path));

			if(Parent != null)
			{
				// Passing false keeps the prefab's local position, rotation and scale relative to
				// the new parent.
				returnValue.transform.SetParent(Parent, false);
			}

			// An empty Name keeps the default name that Instantiate gives the copy.
			if (Name != string.Empty)
			{
				returnValue.name = Name;
			}
			
			return returnValue;
		}

		public bool RemovePrefab(string link)
		{
			bool returnValue = false;

			if(prefabList.ContainsKey(link))
			{
			    Resources.UnloadAsset(prefabList[link]);
			    // Removing the entry means a later GetPrefab loads the prefab from Resources
			    // again.
			    prefabList.Remove(link);
				returnValue = true;
			}

			return returnValue;
		}

		public void RemoveAll()
		{
			foreach(KeyValuePair<string, GameObject> kv in prefabList)
			{
			    Resources.UnloadAsset(kv.Value);
			}

			prefabList.Clear();
		}
	}
}
