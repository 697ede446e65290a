/*
 * Drives the title side of the game through typed commands and checks the flow of screens and
 * back-key states. It also covers the shop, the timed gift, rewarded and interstitial videos, the
 * welcome-back popup, the pooled sound sources, camera fit and moving scenery. Shown pulls the one
 * "shown:" line out of the show dump, so a test can compare the exact list of visible screens.
 * State reads the back button's game state. Tests that need saved data across launches call
 * Restart, and the store test puts its static settings back in a finally block.
 */
using System.Linq;
using Xunit;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// The title's screens, the gift, ads, sound, screen fit and scenery, played from host/.
/// </summary>
public class ScreenTests : Play
{
    GameState State => BackButton.manager.gameState;

    // The line of `show` that lists the screens and popups shown
    string Shown()
    {
        // First throws when the dump has no such line, which fails the test.
        return Run("show").Split('\n').First(l => l.StartsWith("shown:"));
    }

    [Fact]
    public void ShopOpensAndItsPopupClosesByBack()
    {
        // With the store unreachable, opening the shop also opens its error popup.
        Run("click UI.ShopToTitleScreen false");
        Assert.Equal(GameState.SHOP_POPUP, State);
        Assert.Contains("shopPopupText: The store can't be reached", Run("show"));
        Assert.Equal("shown: shop shopPopup", Shown());
        Run("key escape");
        Assert.Equal(GameState.SHOP, State);
        Assert.Equal("shown: shop", Shown());
        Run("key escape");
        Assert.Equal(GameState.TITLE_SCREEN, State);
        Assert.Equal("shown: titleScreen", Shown());
    }

    [Fact]
    public void ShopShowsPricesWhenStoreIsReached()
    {
        // Static store settings, set before the shop opens.
        Billing.Store.reachable = true;
        Billing.Store.prices["coins_small"] = "$0.99";
        Billing.Store.prices["coins_large"] = "$4.99";
        try
        {
            string shown = Run("click UI.ShopToTitleScreen false", "show");
            Assert.Equal(GameState.SHOP, State);
            Assert.Contains("price1: $0.99\n  price2: $4.99\n", shown);
            Assert.Contains("shown: shop\n", shown);
        }
        finally
        {
            // Put back so later tests see an unreachable store; tests run one at a time in the
            // same process.
            Billing.Store.reachable = false;
            Billing.Store.prices.Clear();
        }
    }

    [Fact]
    public void GiftIsGivenAndItsWaitStartsAgain()
    {
        Run("wait 0.1");
        // The gift is expected to be ready right after start.
        Assert.True(UI.manager.watchAdForGiftButton.interactable);
        // Back does not close the gift screen.
        Run("click UI.WatchAdForGIft", "key escape");
        Assert.Equal(GameState.GIFT, State);
        Assert.Equal("shown: gift", Shown());
        // Seed 1 picks the 100-coin reward.
        UnityEngine.Random.InitState(1);
        string reward = Run("click UI.OpenGift", "wait 0.6", "show");
        Assert.Contains("coins: 100\n", reward);
        Assert.Contains("rewardImage: coins100", reward);
        string title = Run("wait 2", "show");
        Assert.Equal(GameState.TITLE_SCREEN, State);
        // The wait starts again, so the timer shows just under six hours.
        Assert.Contains("giftTimer: 5:59:", title);
        Assert.False(UI.manager.watchAdForGiftButton.interactable);
        Restart();
        // The gift's coins were saved.
        Assert.Equal(100, (int)Data.manager.coins);
    }

    [Fact]
    public void GiftIsNotGivenBeforeItsWaitNorByAVideoClosedEarly()
    {
        // The gift button follows the gift's rewarded video, not the interstitial
        Run("wait 0.1");
        RewardBasedVideoAd video = Ads.manager.rewardBasedVideo;
        // With a fresh rewarded video object in place, the gift button turns off after the credits
        // close.
        Ads.manager.rewardBasedVideo = new RewardBasedVideoAd();
        Run("click UI.ShowCredits true", "click UI.ShowCredits false");
        Assert.False(UI.manager.watchAdForGiftButton.interactable);
        Ads.manager.rewardBasedVideo = video;
        // With the real video back and an interstitial that has nothing loaded, the button turns
        // on again.
        Ads.manager.interstitial = new InterstitialAd("none loaded");
        Run("click UI.ShowCredits true", "click UI.ShowCredits false");
        Assert.True(UI.manager.watchAdForGiftButton.interactable);
        // A video closed early gives no gift and shows the cancel popup.
        Run("video early", "click UI.WatchAdForGIft");
        Assert.Equal(GameState.TITLE_SCREEN, State);
        Assert.Equal(1, UI.manager.adCancelledPopup.alpha);
        Run("video full", "click UI.WatchAdForGIft", "click UI.OpenGift", "wait 3");
        Restart();
        Run("wait 0.1");
        // A gift taken before the restart keeps the gift unavailable and the wait running after
        // it.
        Assert.False(GiftTimer.manager.giftAvailable);
        Assert.False(UI.manager.watchAdForGiftButton.interactable);
        Assert.Contains("giftTimer: 5:59:", Run("show"));
    }

    [Fact]
    public void WelcomeBackDoublesTheCoinsOfPickUps()
    {
        // Sending the app away and back offers the welcome-back popup.
        Run("pause", "resume");
        Assert.Equal(GameState.WELCOME_BACK, State);
        Assert.Contains("welcomeBackPopup", Shown());
        Run("click UI.WelcomeBack true");
        Assert.DoesNotContain("welcomeBackPopup", Shown());
        // Accepting doubles the coins pick-ups pay.
        Assert.Equal(2, (int)MoveDownMonsters.manager.coinMultiplier);
        // This seed puts a coin alone in column 1 of the first line
        UnityEngine.Random.InitState(1);
        // The touch at x 300 aims at column 1, and one coin at multiplier 2 pays 2.
        Run("click UI.StartGameFromTitle", "wait 1", "touch 300 1560", "release", "wait 8");
        Assert.Equal(2, (int)Data.manager.coins);
    }

    [Fact]
    public void WelcomeBackClosesOrIsNotOfferedWithoutItsVideo()
    {
        Run("pause", "resume", "click UI.WelcomeBack false");
        Assert.DoesNotContain("welcomeBackPopup", Shown());
        // Declining leaves the multiplier and the time scale at 1.
        Assert.Equal(1, (int)MoveDownMonsters.manager.coinMultiplier);
        Assert.Equal(1, Time.timeScale);
        Restart();
        Run("wait 0.1");
        // A fresh video object means the popup is not offered.
        Ads.manager.rewardBasedVideo = new RewardBasedVideoAd();
        // The title stays after the app comes back; back then sends the app to the background
        Run("pause", "resume");
        Assert.Equal(GameState.TITLE_SCREEN, State);
        Assert.DoesNotContain("welcomeBackPopup", Shown());
        // Nothing was sent to Android yet; the back key then sends exactly one call.
        Assert.Empty(AndroidJavaObject.calls);
        Run("key escape");
        Assert.Equal(new[] { "moveTaskToBack" }, AndroidJavaObject.calls);
    }

    [Fact]
    public void InterstitialShowsAfterSetPlaysAndCountStartsAgain()
    {
        // Plays n restarts, then checks the running total of interstitials shown.
        void Games(int n, int shown)
        {
            for (int i = 0; i < n; i++) Run("click UI.RestartGame", "wait 0.2");
            Assert.Equal(shown, InterstitialAd.shown);
        }
        Run("click UI.StartGameFromTitle", "wait 0.2");
        Games(1, 0);
        // The totals expect the first interstitial by the 2nd restart and the next by the 6th, 4
        // restarts later.
        Games(1, 1);
        Games(3, 1);
        Games(1, 2);
        // A rewarded video resets the count
        Games(2, 2);
        Run("click UI.TriggerSmallPower", "click UI.UsePowerWithAd", "wait 1");
        // Before the video, 2 restarts had passed since the last interstitial; after it, the next
        // one needs 4 new restarts, at the 12th.
        Games(3, 2);
        Games(1, 3);
    }

    [Fact]
    public void LeaderboardIsShown()
    {
        Assert.Contains("leaderboard shown 1;", Run("click UI.OpenLeaderboards", "show"));
    }

    [Fact]
    public void CreditsAndTutorialOpenAndCloseByTheirButtons()
    {
        // Back closes them too (BackKeyOnEveryScreen)
        Assert.Equal("shown: credits", Run("click UI.ShowCredits true") + Shown());
        Assert.Equal("shown: titleScreen", Run("click UI.ShowCredits false") + Shown());
        Assert.Equal("shown: titleScreen tutorial", Run("click UI.ShowTutorial true") + Shown());
        Assert.Equal("shown: titleScreen", Run("click UI.ShowTutorial false") + Shown());
    }

    [Fact]
    public void BackKeyOnEveryScreen()
    {
        // Each step: a command, then the state and the screens shown after it
        string[] steps = {
            "key escape|TITLE_SCREEN|titleScreen",
            "click UI.LevelSelectToTitleScreen false|LEVEL_SELECT|levelSelect",
            "click UI.HeroSelectToLevelSelect false|HERO_SELECT|heroSelect",
            "click UI.ShowHeroPowersInfoScreen true|POWERS_INFO|heroSelect heroPowersInfo",
            "key escape|HERO_SELECT|heroSelect",
            "key escape|LEVEL_SELECT|levelSelect",
            "key escape|TITLE_SCREEN|titleScreen",
            "click UI.BallSelectToTitleScreen false|BALL_SELECT|ballSelect",
            "key escape|TITLE_SCREEN|titleScreen",
            "click UI.ShopToTitleScreen false|SHOP_POPUP|shop shopPopup",
            "key escape|SHOP|shop",
            "key escape|TITLE_SCREEN|titleScreen",
            "click UI.ShowCredits true|CREDITS|credits",
            "key escape|TITLE_SCREEN|titleScreen",
            "click UI.ShowTutorial true|TUTORIAL|titleScreen tutorial",
            "key escape|NONE|titleScreen",
            "click UI.StartGameFromTitle|IN_GAME|inGame powers",
            "click UI.TriggerSmallPower|USE_POWER|inGame powers powerCost",
            "key escape|IN_GAME|inGame powers",
            "key escape|PAUSE_GAME|inGame powers pause",
            "key escape|IN_GAME|inGame powers",
        };
        foreach (string step in steps)
        {
            string[] s = step.Split('|');
            Run(s[0]);
            // The command is joined with the state and the screens so that a failure names its
            // step.
            Assert.Equal(s[0] + " " + s[1] + " shown: " + s[2], s[0] + " " + State + " " + Shown());
        }
        // Back on the title sent the app to the background once
        Assert.Equal(new[] { "moveTaskToBack" }, AndroidJavaObject.calls);
        // The final back resumed from pause at the normal speed.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void CameraGetsBarsOnATallScreenOnly()
    {
        // A 4:3 screen gets the full rect; a 1080x2340 one gets bars of 0.09 at top and bottom
        // around a height of 0.82.
        Assert.Contains("camera rect: x 0.00 y 0.00 w 1.00 h 1.00", Run("screen 1440 1920", "show"));
        Assert.Contains("camera rect: x 0.00 y 0.09 w 1.00 h 0.82", Run("screen 1080 2340", "show"));
    }

    [Fact]
    public void SoundsPlayOnPooledSourcesAndMusicOnTheTitle()
    {
        Assert.Contains("playing: menuMusic\n", Run("show"));
        // The click plays beside the title music.
        Assert.Contains("playing: click menuMusic\n", Run("click UI.LevelSelectToTitleScreen false", "show"));
    }

    [Fact]
    public void SoundTakesAFreeSourceOverABusyOne()
    {
        MyAudio audio = MyAudio.manager;
        var sources = audio.audioSourcePooler.pooledSources;
        // Four sources take buyItem and the fifth takes the click; only the click is expected to
        // end within 0.2 s.
        for (int i = 0; i < 4; i++) audio.PlaySound(audio.buyItem);
        audio.PlayClickSound();
        Run("wait 0.2");
        // Only the click's source is free again: the next sound goes there
        audio.PlayRandomWallHit();
        Assert.StartsWith("wallHit", sources[4].clip.name);
        Assert.All(sources.Take(4), s => Assert.Equal("buyItem", s.clip.name));
        // With every source busy, a sound is dropped
        audio.PlayClickSound();
        // The pool's five sources are all busy, so the click has nowhere to play.
        Assert.DoesNotContain(sources, s => s.clip.name == "click");
    }

    [Fact]
    public void SceneryMoves()
    {
        // Coins turn through their frames; this seed puts a coin on the first line
        UnityEngine.Random.InitState(1);
        Run("click UI.StartGameFromTitle");
        SpriteRenderer coin = MoveDownMonsters.manager.monstersOnScreen.First(m => m.itemType == GridItemType.COINS).GetComponent<SpriteRenderer>();
        string frames = "";
        // Frames are read every 0.1 s and wrap from coin3 back to coin0.
        for (int i = 0; i < 5; i++) frames += Run("wait 0.1") + coin.sprite.name + " ";
        Assert.Equal("coin1 coin2 coin3 coin0 coin1 ", frames);
        string last = null;
        for (int i = 0; i < 5; i++)
        {
            // Each restart shows a single background, never the same one twice in a row.
            Run("click UI.RestartGame");
            GameObject[] bgs = RandomBG.manager.gameBGs.Where(b => b.activeSelf).ToArray();
            Assert.Single(bgs);
            Assert.NotEqual(last, bgs[0].name);
            last = bgs[0].name;
        }
        // Clouds glide right and wrap around
        Transform cloud = Engine.Find<CloudAnimation>().transform;
        float x = cloud.position.x;
        Run("wait 6");
        // In 6 s the cloud moves more than 5 to the right; 7 s later it has wrapped back to the
        // left.
        Assert.True(cloud.position.x > x + 5);
        x = cloud.position.x;
        Run("wait 7");
        Assert.True(cloud.position.x < x - 5);
    }
}
