/*
 * Declares the PriroNix log type enum, which has no members here.
 */
namespace PriroNix
{
	public enum ADVLogType
	{
	}
}
