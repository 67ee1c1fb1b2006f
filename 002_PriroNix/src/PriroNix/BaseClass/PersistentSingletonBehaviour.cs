/*
 * Lazily creates one named GameObject carrying component T on first access and keeps it alive
 * across scene loads.
 */
using UnityEngine;

namespace PriroNix.BaseClass
{
	public class PersistentSingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

		static T _instance;
		public static T Instance {
			get {
				if (_instance == null) {
					GameObject go = new GameObject (typeof(T) + string.Empty);
					_instance = go.AddComponent<T> ();
					DontDestroyOnLoad (go);
				}
				return _instance;
			}
		}
	}
}
