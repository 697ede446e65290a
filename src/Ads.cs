using UnityEngine;
using System.Collections;
using System;
using GoogleMobileAds.Api;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Drives interstitial and rewarded video ads. The SDK callbacks below only set flags, and Update
/// acts on those flags.
/// </summary>
public class Ads : MonoBehaviour
{
#region INSPECTOR PROPERTIES
    public bool showAds = true;
    public bool testAds = true;

    [Header("Android IDs")]
    public string androidInterstitialAdID;
    public string androidVideoAdID;

    [Header("iPhone IDs")]
    public string iPhoneInterstitialAdID;
    public string iPhonedVideoAdID;

	public ObscuredInt showAdAfterHowManyPlays;
#endregion

    //test IDs

    private string interstitialAdID_Test = "ca-app-pub-3940256099942544/1033173712";
    private string videoAdID_Test = "ca-app-pub-3940256099942544/5224354917";

	[Space]
	private string interstitialAdID;
    private string videoAdID;
    /// <summary>
    /// This counts calls to ShowInterstitialAd. It is reset to -1 after an interstitial is shown or
    /// a reward is given.
    /// </summary>
    private ObscuredInt playCount = 0;

    internal static Ads manager;

    public bool loadShowAdsValue;
    internal InterstitialAd interstitial;
    internal RewardBasedVideoAd rewardBasedVideo;

    internal bool adForLife = false;
    internal bool giveReward = false;
    internal bool cancelAd = false;
    internal bool requestInterstitial = false;
    internal bool adLoaded = false;
    internal bool adForPower = false;
    internal bool adFor2xCoins = false;
    internal bool adForGift = false;

    internal int numVideoForLifeWatched = 0;

    void Awake()
    {
        manager = this;

        //initialize
        string appId = "YOUR_ADMOB_APP_ID";
        MobileAds.SetiOSAppPauseOnBackground(true);
        MobileAds.Initialize(appId);

        if(testAds)
        {
            interstitialAdID = interstitialAdID_Test;
            videoAdID = videoAdID_Test;
        }
        else
        {
#if UNITY_IOS
            interstitialAdID = iPhoneInterstitialAdID;
            videoAdID = iPhonedVideoAdID;
#else
            interstitialAdID = androidInterstitialAdID;
            videoAdID = androidVideoAdID;
#endif
        }

        //interstitial
        interstitial = new InterstitialAd(interstitialAdID);
        // Closing an interstitial only raises requestInterstitial. The next one is loaded from
        // Update.
        interstitial.OnAdClosed += RequestInterstitial;
        requestInterstitial = true;

        //video
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdFailedToLoad += AdFailedToLoad;
        rewardBasedVideo.OnAdLoaded += AdLoaded;
        rewardBasedVideo.OnAdRewarded += AdReward;
        rewardBasedVideo.OnAdClosed += AdCancelled;
        RequestRewardBasedVideo();

    }

	internal void ShowInterstitialAd(float delay = 0.1f)
	{
		StartCoroutine(InterstitialAdCoroutine(delay));
	}

	IEnumerator InterstitialAdCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		if(showAds)
		{
			// From a reset to -1 with showAdAfterHowManyPlays = 3, the count goes 0, 1, 2, 3, so
			// the fourth call shows an ad. From the starting 0, the third call shows one.
			if(++playCount >= showAdAfterHowManyPlays)
			{
				if(interstitial.IsLoaded())
				{
						interstitial.Show();
						playCount = -1;
				}
			}
		}
	}

	AdRequest CreateAdRequest()
	{
		if(testAds)
		{
			return new AdRequest.Builder()
				.AddTestDevice(AdRequest.TestDeviceSimulator)
				.AddTestDevice("0123456789ABCDEF0123456789ABCDEF")
				.AddKeyword("game")
				.SetGender(Gender.Male)
				.SetBirthday(new DateTime(1985, 1, 1))
				.AddExtra("color_bg", "9B30FF")
				.Build();
			}
		else
			return new AdRequest.Builder().Build();
	}

	void RequestRewardBasedVideo()
	{
		// Cleared before each load so an earlier reward cannot be granted again for the next
		// video.
		giveReward = false;
        // Load the rewarded video ad with the request.
        rewardBasedVideo.LoadAd(CreateAdRequest(), videoAdID);
	}
	internal void RequestInterstitial(object sender, EventArgs args)
	{
		requestInterstitial = true;
	}

	internal void ShowRewardedAdForLife()
	{
		adForLife = true;
		// The editor shows no video. The reward is flagged at once and Update grants it on the
		// next frame.
		if(Application.isEditor)
		{
			// Simulate reward if in editor.
			giveReward = true;
		}
		else
			rewardBasedVideo.Show();
	}

	internal void ShowRewardedAdForPower()
	{
		adForPower = true;
		if(Application.isEditor)
		{
			// Simulate reward if in editor.
			giveReward = true;
		}
		else
			rewardBasedVideo.Show();
	}

	internal void ShowRewardedAdFor2xCoins()
	{
		adFor2xCoins = true;
		if(Application.isEditor)
		{
			// Simulate reward if in editor.
			giveReward = true;
		}
		else
			rewardBasedVideo.Show();
	}

	internal void ShowRewardedAdForGift()
	{
		adForGift = true;
		if(Application.isEditor)
		{
			// Simulate reward if in editor.
			giveReward = true;
		}
		else
			rewardBasedVideo.Show();
	}

	void AdReward(object sender, Reward args)
	{
		giveReward = true;
	}

	void AdLoaded(object sender, EventArgs args)
	{
		adLoaded = true;
	}
	void AdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
	}
	void AdCancelled(object sender, EventArgs args)
	{
		// A close counts as a cancel only when no reward has arrived before it.
		cancelAd = !giveReward;
	}

	internal void PowerReward()
	{
		UI.manager.TriggerPower(true);
	}

	void PowerVideoCancelled()
	{
		UI.manager.ShowAdCancelledPopup(true);
	}

	void LifeVideoCancelled()
	{
		UI.manager.ShowAdCancelledPopup(true);
		UI.manager.ShowGameOverPopup();
	}
	void Update()
	{
		// A reward wins over a cancel. Only the first purpose flag that is set is granted, checked
		// in the order life, power, 2x coins, gift. All purpose flags are cleared afterwards.
		if(giveReward)
		{
			if(adForLife)
			{
				numVideoForLifeWatched++;
				MoveDownMonsters.manager.Continue();
			}
			else if(adForPower)
			{
				PowerReward();
			}
            else if(adFor2xCoins)
            {
                MoveDownMonsters.manager.coinMultiplier = 2;
                UI.manager.WelcomeBack(false);
            }
			else if(adForGift)
			{
				UI.manager.ShowGiftCG(true);
			}
			playCount = -1;//Stop from showing interstitial ad
			// A fresh rewarded video is requested after every reward and after every cancel.
			RequestRewardBasedVideo();
			cancelAd = false;
			adForPower = adForLife = adFor2xCoins = adForGift = false;
		}
		else if (cancelAd)
		{
			if(adForLife)
			{
				LifeVideoCancelled();
			}
			else if(adForPower || adFor2xCoins || adForGift)
			{
				UI.manager.ShowAdCancelledPopup(true);
			}
			RequestRewardBasedVideo();
			cancelAd = false;
			adForPower = adForLife = adFor2xCoins = adForGift = false;
		}

		if(requestInterstitial)
		{
			interstitial.LoadAd(CreateAdRequest());
			requestInterstitial = false;
		}

		if(adLoaded)
		{
			// Once two life videos have been watched, a load no longer makes the life button
			// interactable.
			if(numVideoForLifeWatched < 2)
                UI.manager.watchAdForLifeButton.interactable = true;
            UI.manager.watchAdForPowerButton.interactable = true;
			if(GiftTimer.manager.giftAvailable)
			{
				UI.manager.watchAdForGiftButton.interactable = true;
				UI.manager.watchAdForGiftButton.GetComponent<Animator>().enabled = true;
			}
			// Cleared so each successful load re-enables the buttons only once.
			adLoaded = false;
		}
	}
}
