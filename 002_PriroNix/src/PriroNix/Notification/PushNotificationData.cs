namespace PriroNix.Notification
{
	public enum PushNotifType
	{
		/// <summary>
		/// None is the first member, so an unset PushNotifType defaults to None.
		/// </summary>
		None,
		Gift,
		URL,
		GiftURL,
		HelpshiftSupport,
		Ignored,
	}

	/// <summary>
	/// When several handlers are attached, invoking this returns only the last handler's bool.
	/// </summary>
	public delegate bool OnReceiveData(PushNotifData pushNotifData);
}
