/*
 * Wraps PlayerPrefs. Each setter saves to disk straight away, and the getters return 0, an empty
 * string or default(T) when the key is missing. Objects are stored as JsonUtility JSON strings.
 */
using UnityEngine;

namespace PriroNix.Utilities
{
	public class SaveDataManager
	{
		public SaveDataManager()
		{
			
		}

		public void Init()
		{
			
		}

		public void ResetAllData()
		{
			// Deletes every key without calling Save, unlike RemoveAll, which also saves.
			PlayerPrefs.DeleteAll();
		}

		public void SetInteger(string keyword, int val)
		{
			PlayerPrefs.SetInt(keyword, val);
			PlayerPrefs.Save();
		}

		public int GetInteger(string keyword)
		{
			int returnValue = 0;
			
			if (HasKey(keyword))
			{
				returnValue = PlayerPrefs.GetInt(keyword);
			}

			return returnValue;
		}

		public void SetString(string keyword, string value)
		{
			PlayerPrefs.SetString(keyword, value);
			PlayerPrefs.Save();
		}

		public string GetString(string keyword)
		{
			string returnValue = string.Empty;

			if (HasKey(keyword))
			{
				returnValue = PlayerPrefs.GetString(keyword);
			}
			
			return returnValue;
		}

		//Raw Data
		public void SetData<T>(string keyword, T data)
		{
			SetString(keyword, JsonUtility.ToJson(data));
		}
		
		public T GetData<T>(string keyword)
		{
		    T returnValue;
		    
			if(PlayerPrefs.HasKey(keyword))
			{
				string dataString = PlayerPrefs.GetString(keyword);
				
				// A stored "{}" is treated as no data and returns default(T), which is null for a
				// class type, in the same way as a missing key.
				if(dataString == "{}")
				{
				    returnValue = default(T);
				}
				else
				{
				    returnValue = JsonUtility.FromJson<T>(dataString);
				}
			}
			else
			{
			    returnValue = default(T);
			}
			
		    return returnValue;
		}

		public void Remove(string keyword)
		{
			// A missing key is skipped, so nothing is saved to disk for it.
			if(HasKey(keyword))
			{
				PlayerPrefs.DeleteKey(keyword);
				PlayerPrefs.Save();
			}
		}

		public void RemoveAll()
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}

		public bool HasKey(string keyword)
		{
			return PlayerPrefs.HasKey(keyword);
		}
	}
}
