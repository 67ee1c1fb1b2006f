/*
 * Wraps the MoPub ad SDK for banners, interstitials and rewarded videos, keeping one AdsObject per
 * format whose available flag tracks whether an ad is loaded. Init must run first: it stores the
 * app's callbacks, creates the ad objects from AppConfig IDs, subscribes to the SDK's events and
 * starts the SDK with a consent choice taken from the GDPR data. InitAds then loads plugins and
 * sends the first requests. Later SDK events update the flags and showingAds and forward results
 * to the callbacks. The Show methods store per-show callbacks that the matching SDK events invoke,
 * and closing or dismissing an ad requests the next one.
 */
using System;
using PriroNix.Config;

namespace PriroNix.Advertising
{	
	/// <summary>
	/// Ad unit ID for one format; available starts false, is set by that format's loaded event and
	/// is cleared by the failure and end-of-ad events handled below.
	/// </summary>
	public class AdsObject{
		public string id;
		public bool available;

		public AdsObject(string inId){
			id = inId;
			available = false;
		}
	}

	public class AdsManager {
		/// <summary>
		/// Created on the first read of Instance.
		/// </summary>
		static AdsManager _instance = null;

		/// <summary>
		/// Set by both Show methods and cleared by failure, dismissal, reward and close events, so
		/// it tells whether an ad shown through this class is still in progress.
		/// </summary>
		public bool showingAds = false;
		public AdsObject banner;
		public AdsObject interstitial;
		public AdsObject rewardedVideo;
		public AdsObject offerwall;

		/// <summary>
		/// The callbacks passed to Init stay for the whole session; the interstitial and
		/// rewarded-video ones are replaced by each Show call.
		/// </summary>
		OnAdsComplete onAdsComplete;
		OnInterstitialShown onInterstitialShown;
		OnInterstitialDismissed onInterstitialDismissed;
		OnRewardedVideoRequested onRewardedVideoRequested;
		OnRewardedVideoClicked onRewardedVideoClicked;
		OnRewardedVideoShown onRewardedVideoShown;
		OnRewardedVideoReceivedReward onRewardedVideoReceivedReward;
		OnRewardedVideoClosed onRewardedVideoClosed;
		OnRewardedVideoFailedToPlay onRewardedVideoFailedToPlay;
		OnOfferwallReceivedReward onOfferwallReceivedReward;
		bool initialized;

		public static AdsManager Instance{
			get{
				if (_instance == null) {
					_instance = new AdsManager ();
				}
				return _instance;
			}
		}

		public AdsManager()
		{
		}
		/// <summary>
		/// Must run before the other methods here, because they read the ad objects and callbacks
		/// it sets; calling it again adds every handler a second time, so each SDK event would then
		/// run twice.
		/// </summary>
		public void Init(OnRewardedVideoRequested inOnRewardedVideoRequested, OnRewardedVideoClicked inOnRewardedVideoClicked, OnAdsComplete inOnAdsComplete)
		{
			onRewardedVideoRequested = inOnRewardedVideoRequested;
			onRewardedVideoClicked = inOnRewardedVideoClicked;
			onAdsComplete = inOnAdsComplete;

			banner = new AdsObject (AppConfig.Instance.GetMoPubBannerID ());
			interstitial = new AdsObject (AppConfig.Instance.GetMoPubInterstitialID ());
			rewardedVideo = new AdsObject (AppConfig.Instance.GetMoPubRewardedVideoID ());

			//	Register for banner ad events	//
			MoPubManager.OnAdLoadedEvent += OnBannerLoaded;
			MoPubManager.OnAdFailedEvent += OnBannerFailed;
			MoPubManager.OnAdClickedEvent += OnBannerClicked;
			MoPubManager.OnAdExpandedEvent += OnBannerExpanded;
			MoPubManager.OnAdCollapsedEvent += OnBannerCollapsed;

			//  Register for interstitial ad events  //
			MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoaded;
			MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailed;
			MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissed;
			MoPubManager.OnInterstitialExpiredEvent += OnInterstitialExpired;
			MoPubManager.OnInterstitialShownEvent += OnInterstitialShown;
			MoPubManager.OnInterstitialClickedEvent += OnInterstitialClicked;

			//  Register for rewarded video ad events  //
			MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoaded;
			MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
			MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpired;
			MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShown;
			MoPubManager.OnRewardedVideoClickedEvent += OnRewardedVideoClicked;
			MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlay;
			MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
			MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
			MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplication;			

			// Consent is granted or revoked before the SDK starts; without advertising consent the
			// SDK is also given an AdMob mediation setting.
			if(ADV.GDPR.data.advertisingEnabled) {
				MoPubAndroid.PartnerApi.GrantConsent();
				MoPubAndroid.InitializeSdk(new MoPubBase.SdkConfiguration { AdUnitId = rewardedVideo.id });
			}
			else {
				MoPubAndroid.PartnerApi.RevokeConsent();
				MoPubAndroid.InitializeSdk(new MoPubBase.SdkConfiguration { AdUnitId = rewardedVideo.id, MediationSettings = new MoPubBase.MediationSetting.AdMob[] { new MoPubBase.MediationSetting.AdMob { { "npa", "1" } } } });
			}

			initialized = true;
		}

		/// <summary>
		/// The banner is created only with withBanner; interstitial and rewarded video are always
		/// requested.
		/// </summary>
		public void InitAds(bool withBanner, bool withInterstitial, bool withRewardedVideo)
		{
			// Loading plugins only prepares the ad unit for a format; the requests themselves come
			// from LoadAds below.
			if (withBanner) {
				MoPubAndroid.LoadBannerPluginsForAdUnit (banner.id);
				MoPubAndroid.CreateBanner (banner.id, MoPubBase.AdPosition.BottomCenter);
			}
			if (withInterstitial) {
				MoPubAndroid.LoadInterstitialPluginsForAdUnit (interstitial.id);
			}
			if (withRewardedVideo) {
				MoPubAndroid.LoadRewardedVideoPluginsForAdUnit (rewardedVideo.id);
			}

			LoadAds (AdsType.AdsInterstitial);		
			LoadAds (AdsType.AdsRewardedVideo);
		}

		/// <summary>
		/// Loads the ads.
		/// </summary>
		/// <param name="type">Type.</param>
		public void LoadAds(AdsType type) {
			// No request is sent while an ad is already loaded. AdsType.AdsBanner does nothing here.
			switch (type) {
			case AdsType.AdsInterstitial:
				if (!interstitial.available) {
					MoPubAndroid.RequestInterstitialAd (interstitial.id, string.Empty, string.Empty);
				}
				break;
			case AdsType.AdsRewardedVideo:
				if (!rewardedVideo.available) {
					RequestRewardeVideo ();
				}
				break;
			}
		}

		public void RequestRewardeVideo() {
			// The Init callback is told right after the request is sent, whether or not the load
			// later succeeds.
			MoPubAndroid.RequestRewardedVideo(rewardedVideo.id, null, null, null, 99999.0d, 99999.0d, null);
			onRewardedVideoRequested.Invoke (rewardedVideo.id);
		}

		public void SetBannerVisibility(bool val){
			// Ignored until OnBannerLoaded has marked the banner available.
			if (banner.available) {
				MoPubAndroid.ShowBanner (banner.id, val);
			}
		}

		/// <summary>
		/// Shows the interstitial ad.
		/// </summary>
		/// <param name="inOnInterstitialShown">In on interstitial shown.</param>
		/// <param name="inOnInterstitialDismissed">In on interstitial dismissed.</param>
		public void ShowInterstitialAd(OnInterstitialShown inOnInterstitialShown, OnInterstitialDismissed inOnInterstitialDismissed) {
			// The callbacks are stored before showing because the SDK reports later, through
			// OnInterstitialShown and OnInterstitialDismissed.
			onInterstitialShown = inOnInterstitialShown;
			onInterstitialDismissed = inOnInterstitialDismissed;
			showingAds = true;
			MoPubAndroid.ShowInterstitialAd (interstitial.id);
		}

		/// <summary>
		/// Shows the rewarded video ad.
		/// </summary>
		/// <param name="inOnRewardedVideoShown">In on rewarded video shown.</param>
		/// <param name="inOnRewardedVideoReceivedReward">In on rewarded video received reward.</param>
		/// <param name="inOnRewardedVideoClosed">In on rewarded video closed.</param>
		public void ShowRewardedVideo(OnRewardedVideoShown inOnRewardedVideoShown, OnRewardedVideoReceivedReward inOnRewardedVideoReceivedReward, OnRewardedVideoClosed inOnRewardedVideoClosed, OnRewardedVideoFailedToPlay inOnRewardedVideoFailedToPlay) {
			onRewardedVideoShown = inOnRewardedVideoShown;
			onRewardedVideoReceivedReward = inOnRewardedVideoReceivedReward;
			onRewardedVideoClosed = inOnRewardedVideoClosed;
			onRewardedVideoFailedToPlay = inOnRewardedVideoFailedToPlay;
			showingAds = true;
			MoPubAndroid.ShowRewardedVideo (rewardedVideo.id, null);
		}

		#region Banner Ads

		void OnBannerLoaded(string adUnitId, float height) {
			banner.available = true;
			// The format is passed along so the single Init callback can serve all three formats.
			onAdsComplete.Invoke (true, AdsType.AdsBanner);
		}

		void OnBannerFailed(string adUnitId, string errorMessage) {
			banner.available = false;
			onAdsComplete.Invoke (false, AdsType.AdsBanner);
		}

		void OnBannerClicked(string adUnitID) {
		}

		void OnBannerExpanded(string adUnitID) {
		}

		void OnBannerCollapsed(string adUnitID) {
		}

		#endregion

		#region Interstitial Related Code

		void OnInterstitialLoaded(string adUnitID) {
			interstitial.available = true;
			onAdsComplete.Invoke (true, AdsType.AdsInterstitial);
		}

		/// <summary>
		/// A failed load also ends any pending show state.
		/// </summary>
		void OnInterstitialFailed(string adUnitId, string errorMsg) {
			interstitial.available = false;
			showingAds = false;
			onAdsComplete.Invoke (false, AdsType.AdsInterstitial);
		}

		void OnInterstitialDismissed(string adUnitID) {			
			// The next interstitial is requested before the caller is notified, and the flags for
			// the dismissed ad are cleared afterwards.
			MoPubAndroid.RequestInterstitialAd (interstitial.id, string.Empty, string.Empty);
			onInterstitialDismissed.Invoke (adUnitID);
			interstitial.available = false;
			showingAds = false;
		}

		void OnInterstitialExpired(string adUnitID) {
			// An expired ad is only marked unavailable; a new one is requested the next time
			// LoadAds runs.
			interstitial.available = false;
		}

		void OnInterstitialShown(string adUnitID) {
			onInterstitialShown.Invoke (adUnitID);
		}

		void OnInterstitialClicked(string adUnitID) {
		}

		#endregion

		#region Rewarded Video

		void OnRewardedVideoLoaded(string adUnitID) {
			rewardedVideo.available = true;
			onAdsComplete.Invoke (true, AdsType.AdsRewardedVideo);
		}

		void OnRewardedVideoFailed(string adUnitId, string errorMsg) {
			rewardedVideo.available = false;
			showingAds = false;
			onAdsComplete.Invoke (false, AdsType.AdsRewardedVideo);
		}

		void OnRewardedVideoExpired(string adUnitID) {
			rewardedVideo.available = false;
		}

		void OnRewardedVideoShown(string adUnitID) {
			onRewardedVideoShown.Invoke (adUnitID);
		}

		void OnRewardedVideoClicked(string adUnitID) {			
			onRewardedVideoClicked.Invoke (adUnitID);
		}

		/// <summary>
		/// Clears available and showingAds, and passes only the error message to the callback given
		/// to ShowRewardedVideo.
		/// </summary>
		void OnRewardedVideoFailedToPlay(string adUnitId, string errorMsg) {
			rewardedVideo.available = false;
			onRewardedVideoFailedToPlay.Invoke (errorMsg);
			showingAds = false;
		}

		/// <summary>
		/// Label and amount come straight from the SDK event and go to the callback given to
		/// ShowRewardedVideo.
		/// </summary>
		void OnRewardedVideoReceivedReward(string adUnitId, string label, float amount) {
			onRewardedVideoReceivedReward.Invoke (label, amount);
			showingAds = false;
		}

		void OnRewardedVideoClosed(string adUnitID) {			
			// As with interstitials, the next rewarded video is requested before the close
			// callback runs.
			RequestRewardeVideo();
			onRewardedVideoClosed.Invoke (adUnitID);
			rewardedVideo.available = false;
			showingAds = false;
		}

		void OnRewardedVideoLeavingApplication(string adUnitID) {
		}

		#endregion
	}
}
