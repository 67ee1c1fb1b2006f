/*
 * The two audio categories: background music and sound effects.
 */
namespace PriroNix.Audio
{
	public enum AudioType
	{
		BGM,
		SFX
	}
}
