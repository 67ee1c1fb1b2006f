using System.Collections.Generic;
using UnityEngine;

namespace PriroNix.Copy
{
	/// <summary>
	/// Each value is a column of Data/Copy after the key: ENG is column 1, IND column 2.
	/// </summary>
	public enum LangSupport
	{
		ENG,
		IND
	}

	/// <summary>
	/// Copy texts per key from the Data/Copy table (key, then one column per language, after a
	/// header row). A key that is not in the table comes back as itself.
	/// </summary>
	public class CopyManager
	{
		LangSupport currentLanguage;
		Dictionary<string, string[]> copies;

		public void Init()
		{
			currentLanguage = LangSupport.ENG;
			copies = new Dictionary<string, string[]>();

			TextAsset table = Resources.Load<TextAsset>("Data/Copy");
			if (table != null)
			{
				string[] lines = table.text.Split('\n');
				for (int i = 1; i < lines.Length; i++)
				{
					string[] cells = lines[i].TrimEnd('\r').Split('\t');
					if (cells.Length > (int)LangSupport.IND + 1)
					{
						copies[cells[0]] = cells;
					}
				}
			}
		}

		public string GetCopy(string key)
		{
			string returnValue = key;

			string[] cells;
			if (copies.TryGetValue(key, out cells))
			{
				returnValue = cells[(int)currentLanguage + 1];
			}

			return returnValue;
		}

		public void ChangeLanguage(LangSupport language)
		{
			currentLanguage = language;
		}

		public string GetCurrentLanguageString()
		{
			return currentLanguage.ToString();
		}
	}
}
