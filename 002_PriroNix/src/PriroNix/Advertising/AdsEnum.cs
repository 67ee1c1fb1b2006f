/*
 * Ad types, and the callback signatures that the ad layer uses to report loading, interstitial,
 * rewarded video and offerwall events.
 */
namespace PriroNix.Advertising
{
	/// <summary>
	/// AdsCount is the number of ad types.
	/// </summary>
	public enum AdsType
	{
		AdsBanner,
		AdsInterstitial,
		AdsRewardedVideo,
		AdsCount
	}

	public delegate void OnAdsComplete(bool loaded, AdsType adsType);
	public delegate void OnInterstitialShown(string adUnitId);
	public delegate void OnInterstitialDismissed(string adUnitId);
	public delegate void OnRewardedVideoRequested(string adUnitId);
	public delegate void OnRewardedVideoClicked(string adUnitId);
	public delegate void OnRewardedVideoShown(string adUnitId);
	/// <summary>
	/// A rewarded video's reward comes as a label and a float amount, unlike the offerwall reward,
	/// which is a whole-number amount.
	/// </summary>
	public delegate void OnRewardedVideoReceivedReward(string label, float amount);
	public delegate void OnRewardedVideoClosed(string adUnitId);
	public delegate void OnRewardedVideoFailedToPlay(string errorMsg);
	public delegate void OnOfferwallReceivedReward(int amount);
}
