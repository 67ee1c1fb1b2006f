/*
 * Lazily creates a named GameObject with component T on first access; unlike the persistent
 * variant, it is not protected from scene loads.
 */
using UnityEngine;

namespace PriroNix.BaseClass
{
	public class SingletonBehaviour <T> : MonoBehaviour where T : MonoBehaviour
	{
		static T _instance;

		public static T Instance {
			get {
				if (_instance == null) {
					GameObject go = new GameObject (typeof(T) + string.Empty);
					_instance = go.AddComponent<T> ();
				}
				return _instance;
			}
		}
	}
}
