/*
 * Request and response shapes for in-app purchase checks: a subscription status query and a
 * receipt update that sends transaction, product, interval, device and receipt data. Both
 * responses carry only an int error and a message.
 */
using System;

namespace PriroNix.Online.IAPValidation
{
	[Serializable]
	public class IAPSubscriptionStatusRequest
	{
		public string product_id;
		public string device_id;
		public string receipt_data;
		public string os;
	}

	[Serializable] 
	public class UpdateIAPReceiptRequest
	{
		public string transaction_id;
		public string product_id;
		public string product_type;
		public long product_value;
		public long interval_value;
		public string interval_unit;
		public string facebook_id;
		public string device_id;
		public string receipt_data;
		public string os;
	}

    [Serializable]
    public class IAPSubscriptionStatusResponse
    {
        public int error;
        public string message;
    }

    [Serializable] 
	public class UpdateIAPReceiptResponse
	{
		public int error;
		public string message;
	}
}
