using System;
using UnityEngine;

namespace PriroNix.GDPR
{
	/// <summary>
	/// The player's consent per service, and whether the player is in the area where consent is
	/// asked. Field names are the save data's JSON keys.
	/// </summary>
	[Serializable]
	public class GDPRData
	{
		public bool analyticsEnabled;
		public bool advertisingEnabled;
		public bool supportEnabled;
		public bool facebookEnabled;
		public bool affectedArea;
	}

	/// <summary>
	/// Keeps the consent in the save data. A new player outside the affected area has every service
	/// enabled; inside it, none, as no consent has been given.
	/// </summary>
	public class GDPRManager
	{
		public GDPRData data;

		string gdprKey;

		/// <summary>
		/// The area is only known when the server answered, so a first consent is saved only then;
		/// a saved consent is kept as it is.
		/// </summary>
		public void Init(Action onInitGame, Transform canvas, bool serverAnswered, bool isAffectedArea)
		{
			gdprKey = "GDPRKey";
			data = ADV.Save.GetData<GDPRData>(gdprKey);

			if (data == null)
			{
				data = new GDPRData();
				data.affectedArea = isAffectedArea;
				data.analyticsEnabled = !isAffectedArea;
				data.advertisingEnabled = !isAffectedArea;
				data.supportEnabled = !isAffectedArea;
				data.facebookEnabled = !isAffectedArea;

				if (serverAnswered)
				{
					ADV.Save.SetData(gdprKey, data);
				}
			}

			onInitGame();
		}
	}
}
