/*
 * Delegate that receives conversion data as a single string.
 */
namespace PriroNix.Tracking {
public delegate void OnReceivedConversionData (string conversionData);
}
