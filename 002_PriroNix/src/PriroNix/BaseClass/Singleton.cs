/*
 * Lazily creates a single T with its parameterless constructor on first Instance access.
 */
namespace PriroNix.BaseClass
{
	public class Singleton<T> where T : new ()
	{
		private static T _instance;
		public static T Instance {
			get{ 
				if (_instance == null) {
					_instance = new T ();
				}
				return _instance;
			}
		}
	}
}
