// Stands in for Google Mobile Ads: ads load at once; a shown video rewards, unless closeEarly, then closes.
using System;

namespace GoogleMobileAds.Api
{
    public enum Gender { Unknown, Male, Female }

    public class Reward : EventArgs { }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public static class MobileAds
    {
        public static void Initialize(string appId) { }
        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public Builder AddKeyword(string keyword) => this;
            public Builder SetGender(Gender gender) => this;
            public Builder SetBirthday(DateTime birthday) => this;
            public Builder AddExtra(string key, string value) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;
        // How many were shown: a player sees them, so the stand-in counts them.
        public static int shown;

        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            shown++;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        /// <summary>
        /// Set by host/ or a test: the viewer closes the video before its end, so no reward comes.
        /// </summary>
        public static bool closeEarly;
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;
        // Loading never fails here.
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            if (!closeEarly) OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
