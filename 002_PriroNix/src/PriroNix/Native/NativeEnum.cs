/*
 * Lists haptic feedback strengths, share destinations and two game URL scheme kinds.
 */
namespace PriroNix.Native
{
	public enum HapticType
	{
		HapticType_Light,
		HapticType_Medium,
		HapticType_Hard,
	}

	public enum ShareType
	{
		Instagram,
		Facebook,
		Twitter,
		Mail,
		Whatsapp,
		Message,
		LinkOnly,
	}

	public enum GameURLSchemeType
	{
		Billionaire,
		CashInc,
	}
}
