/*
 * Delegate that takes incoming push notification data and returns a boolean result.
 */
namespace PriroNix.Notification
{
	public delegate bool OnReceiveData(PushNotifData pushNotifData);
}
