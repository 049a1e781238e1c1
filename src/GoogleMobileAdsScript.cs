/*
 * Shows interstitial and rewarded video ads through the Google Mobile Ads plugin from one object
 * that survives scene loads. Start initialises the SDK and, only for non-VIP users, loads one ad
 * of each kind. Each kind is requested again after it closes, so the next show has one ready.
 * Callers gate interstitials with CheckTimeAndShow against a time base they set with
 * ResetStartTime, and ask for rewarded videos with ShowRewardAd, whose callback learns on close
 * whether the reward was earned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class GoogleMobileAdsScript : MonoBehaviour
{
	/// <summary>
	/// Set only by InitRewardAd, so it stays null for VIP users; every reward method except
	/// IsRewardAdLoaded needs InitRewardAd to have run first.
	/// </summary>
	RewardBasedVideoAd rewardBasedVideo;
	Action<bool> OnRewardVideoADClosed;
	/// <summary>
	/// Cleared whenever a video is requested or shown and set by the rewarded event, so on close it
	/// tells whether this showing paid out.
	/// </summary>
	bool IsGetReward;
	InterstitialAd interstitial;
    /// <summary>
    /// Time.time counts seconds from app start, so a base of 3000 keeps now minus base negative and
    /// blocks interstitials until ResetStartTime is called.
    /// </summary>
    private float StartCountTime = 3000; 
	public void ResetStartTime()
    {
        StartCountTime = Time.time;
    }

    /// <summary>
    /// Example: ResetStartTime at 10 s, adDelta 60 and a call at 75 s give 65 &gt; 60, so a show is
    /// tried; the base is not moved here, so the caller must call ResetStartTime after a show to
    /// space out the next one.
    /// </summary>
    public bool CheckTimeAndShow(float adDelta)
    {
        float now = Time.time;
        if (now - StartCountTime > adDelta)
        {
            return ShowInterstitialAds();
        }
        else
        {
            Debug.Log("delta time is: " + (now - StartCountTime));
            return false;
        }
    }

    public void Awake()
    {
		DontDestroyOnLoad(this);
		// Every copy marks itself persistent first, so when a scene holding this object loads
		// again the newer copy counts two instances and removes its own GameObject.
		if (FindObjectsOfType(GetType()).Length > 1)
		{
			Destroy(gameObject);
			return;
		}
		StartCountTime = 3000;
	}

	private void Start()
    {
		MobileAds.Initialize("YOUR_ADMOB_APP_ID");
		if (!VipController.IsVip())
		{
			RequestInterstitial();
			InitRewardAd();
		}
	}
	#region 视频广告
	public void InitRewardAd()
	{
		rewardBasedVideo = RewardBasedVideoAd.Instance;
		rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
		rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
		rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
		rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
		rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
		rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
		rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

		RequestRewardBasedVideo();
	}

	public void RequestRewardBasedVideo()
	{
		IsGetReward = false;
		string unitId = "YOUR_REWARDED_AD_UNIT_ID";
		AdRequest request = new AdRequest.Builder().Build();
		rewardBasedVideo.LoadAd(request, unitId);
	}

	public bool IsRewardAdLoaded()
	{
		return rewardBasedVideo != null && rewardBasedVideo.IsLoaded();
	}

	/// <summary>
	/// With no video loaded, the callback is dropped and never invoked and a new load starts
	/// instead, so callers wanting feedback should check IsRewardAdLoaded first.
	/// </summary>
	public void ShowRewardAd(Action<bool> onRewardBasedVideoClosed)
	{
		if (rewardBasedVideo.IsLoaded())
		{
			Debug.Log("Show Reward Ad");
			IsGetReward = false;
			OnRewardVideoADClosed = onRewardBasedVideoClosed;
			rewardBasedVideo.Show();

			return;
		}
		Debug.Log("Reward not availabe, request again");
		RequestRewardBasedVideo();
	}

	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
		Debug.Log("HandleRewardBasedVideoLoaded event received");
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
	}

	public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
	{
		Debug.Log("HandleRewardBasedVideoOpened event received");
	}

	public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
	{
		Debug.Log("HandleRewardBasedVideoStarted event received");
	}

	/// <summary>
	/// Invoking and then clearing the callback makes it fire once per showing; the follow-up
	/// request resets IsGetReward for the next one.
	/// </summary>
	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		OnRewardVideoADClosed?.Invoke(IsGetReward);
		OnRewardVideoADClosed = null;
		Debug.Log("HandleRewardBasedVideoClosed");
		RequestRewardBasedVideo();
	}

	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		IsGetReward = true;
		Debug.Log("HandleRewardBasedVideoRewarded");
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
	{
		Debug.Log("HandleRewardBasedVideoLeftApplication event received");
	}
    #endregion

    #region 插屏广告
    public void RequestInterstitial()
	{
		string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
		if (interstitial != null)
		{
			interstitial.Destroy();
		}
		interstitial = new InterstitialAd(adUnitId);
		interstitial.OnAdLoaded += HandleOnInterstitialAdLoaded;
		// Called when an ad request failed to load.
		interstitial.OnAdFailedToLoad += HandleOnInterstitialAdFailedToLoad;
		// Called when an ad is shown.
		interstitial.OnAdOpening += HandleOnInterstitialAdOpened;
		// Called when the ad is closed.
		interstitial.OnAdClosed += HandleOnInterstitialAdClosed;
		// Called when the ad click caused the user to leave the application.
		interstitial.OnAdLeavingApplication += HandleOnInterstitialAdLeavingApplication;

		AdRequest request = new AdRequest.Builder().Build();
		interstitial.LoadAd(request);
	}

	/// <summary>
	/// Returns true only when a loaded ad is shown; otherwise, including when no interstitial
	/// exists yet, it starts a fresh load and returns false.
	/// </summary>
	public bool ShowInterstitialAds()
	{
		if (interstitial != null && interstitial.IsLoaded())
		{
			Debug.Log("ShowAds 加载完成 ");
			interstitial.Show();
			return true;
		}
		else
		{
			RequestInterstitial();
			Debug.Log("ShowAds 未加载完成");
			return false;
		}
	}

	public void HandleOnInterstitialAdLoaded(object sender, EventArgs args)
	{
		Debug.Log("广告加载完成");
	}

	public void HandleOnInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
	}

	public void HandleOnInterstitialAdOpened(object sender, EventArgs args)
	{
		Debug.Log("显示广告");
	}

	public void HandleOnInterstitialAdClosed(object sender, EventArgs args)
	{
		RequestInterstitial();
	}

	public void HandleOnInterstitialAdLeavingApplication(object sender, EventArgs args)
	{
		Debug.Log("离开App");
	}
	#endregion
}
