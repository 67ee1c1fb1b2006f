/*
 * Declares a class holding a single public name string.
 */
namespace PriroNix.Online
{
    public class TortadexServiceItem
    {
        public string name;
    }
}
