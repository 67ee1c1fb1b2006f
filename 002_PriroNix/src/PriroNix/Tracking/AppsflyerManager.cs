/*
 * Serializable data shapes for tracking: a Google Play receipt kept as its JSON text and
 * signature, the fields of a validated purchase, and install conversion data.
 */
using UnityEngine;
using AppsFlyerSDK;

using UnityEngine.UI;
using System;

namespace PriroNix.Tracking
{
	[Serializable] 
	public class GooglePlayReceiptPayload
	{
		public string json;
		public string signature;
	}

	[Serializable] 
	public class AppsFlyerValidatedJSON
	{
		/// <summary>
		/// Every field is a string, including quantity, the _ms timestamps, is_trial_period and, in
		/// the class below, cost_cents_USD, so numeric or true/false use needs parsing.
		/// </summary>
		public string product_id;
		public string quantity;
		public string transaction_id;
		public string purchase_date_ms;
		public string original_purchase_date_pst;
		public string purchase_date_pst;
		public string original_purchase_date_ms;
		public string is_trial_period;
		public string original_purchase_date;
		public string original_transaction_id;
		public string purchase_date;
	}

	[Serializable] 
	public class AppsFlyerConversionData
	{
		public string media_source;
		public string click_time;
		public string ts;
		public string clickid;
		public string af_click_lookback;
		public string af_r;
		public string orig_cost;
		public string install_time;
		public string af_status;
		public string cost_cents_USD;
		public string campaign;
		public string idfa;
	}
}
