/*
 * Runs the game's menus, in-game popups and currency displays as a single scene-wide instance
 * reached through UI.manager. Screens are shown and hidden by toggling canvas groups with ShowCG,
 * and each transition also sets BackButton.manager.gameState so the back key knows which screen is
 * open. The Set*DataUI methods cache the hero, level or ball being viewed in heroSelection,
 * levelSelection and ballSelection, and the matching Select* methods then act on that cached item,
 * so a Set*DataUI call has to come first. Coin, star and score changes made here go through
 * AddCoins, AddStars and AddScore, which update Data.manager, save, and refresh every text showing
 * the value. A power button records its power type in ShowPowerUseType, and TriggerPower later
 * pays for that type and fires it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using AppAdvisory.social;
using CodeStage.AntiCheat.ObscuredTypes;

public class UI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if more than one UI object wakes, the last one to run Awake becomes the
    /// instance.
    /// </summary>
    internal static UI manager;

    /// <summary>
    /// Item currently shown on each selection screen, assigned by SetHeroDataUI, SetLevelDataUI and
    /// SetBallDataUI; null until those run, and the Select* methods read it without a check.
    /// </summary>
    internal Heroes heroSelection;
    internal Levels levelSelection;
    internal Balls ballSelection;

    /// <summary>
    /// Time scale saved by ShowPauseGameCG when pausing and restored on resume; WelcomeBack also
    /// restores from it.
    /// </summary>
    internal float tempTimeScale;

    public GameObject gameObjects;
    public Canvas canvas;

    public Camera mainCamera;
    internal Vector3 originalCamPos;
    internal Vector3 originalCanvasPos;


    [Header("In Game UI")]
    public Button stopButton;
    public Button speedUpButton;
    public Button watchAdForLifeButton;
    public Button useCoinsForLifeButton;
    public Button watchAdForPowerButton;
    public Button pauseButton;
    public Button[] powerButtons;
    public TextMeshProUGUI coinsText;
    public TextMeshProUGUI starsText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI pauseScoreText;
    public TextMeshProUGUI bestScoreText;

    public TextMeshProUGUI numberOfCoinsForContinueText;
    public TextMeshProUGUI powerCostText;

    public TextMeshProUGUI gameOverScreenCurrentCoinsText;
    public TextMeshProUGUI gameOverScreenScoreText;
    public TextMeshProUGUI gameOverScreenBestScoreText;

    public TextMeshPro cannonsText;

    public Image inputDisablerImage;
    public Image smallPowerImage, mediumPowerImage, largePowerImage, topInfoBarImage;

    public CanvasGroup inGameCG, pauseGameCG, powersCG, powerCostCG, adCancelledPopup;
    public GameObject gameOverPopup, welcomeBackPopup, tutorial;

    public Animator powerIconAnim;
    /// <summary>
    /// Coins must be strictly greater than this for PowerAnimRoutine to replay the icon animation.
    /// </summary>
    public int minCoinForPoweIconZoomToStart;
    /// <summary>
    /// Latest handle from StartPowerIconAnimRoutine; null before the first start, which
    /// StopPowerIconAnimRoutine checks for.
    /// </summary>
    Coroutine powerAnimRoutine;

    [Header("Title Screen UI")]
    public CanvasGroup titleScreenCG, creditsCG;
    public Button watchAdForGiftButton;
    public TextMeshProUGUI giftTimerText;

    [Header("Current Stars")]
    public GameObject selectionScreenCurrentStarsWrapper;
    public TextMeshProUGUI selectionScreenCurrentStarsText;

    [Header("Hero Selection UI")]
    public CanvasGroup heroSelectCG;
    public CanvasGroup heroPowersInfoCG;
    public Image heroName, heroSelectedImage, heroPowersImage, heroPowersInfoImage;
    public TextMeshProUGUI starsRequiredText, smallPowerTargetNumberText, mediumPowerLinesText;
    public Transform heroSelectionContainer, heroSelectionDotContainer;
    public GameObject heroSelectionIconPrefab, heroUnlockBG;

    [Header("Level Selection UI")]
    public CanvasGroup levelSelectCG;
    public Image levelNameImage, levelSelectedImage;
    public TextMeshProUGUI levelStarsRequiredText;
    public Transform levelSelectionContainer, levelSelectionDotContainer;
    public GameObject levelSelectionIconPrefab, levelUnlockBG;

    [Header("Ball Selection UI")]
    public CanvasGroup ballSelectCG;
    public Image ballNameImage, ballSelectedImage;
    public Sprite selectSprite, selectedSprite, unlockSprite;
    public TextMeshProUGUI ballStarsRequiredText;
    public Transform ballSelectionContainer, ballSelectionDotContainer;
    public GameObject ballSelectionIconPrefab, ballUnlockBG;

    [Header("Hp Bar Canvas")]
    public RectTransform hpBarCanvasRect;
    public HpBarPoolerScript hpBarPooler;

    [Header("Shop UI")]
    public CanvasGroup shopCG;

    [Header("Gift UI")]
    public CanvasGroup giftCG;
    public GameObject rewardWrapper, claimGiftRewardButtonGO, rewardBgEffectGO;
    public Image rewardImage;
    public Sprite[] giftRewards;

    /// <summary>
    /// 0 small, 1 medium, 2 large; set by ShowPowerUseType and read by TriggerPower once the player
    /// confirms in the cost popup.
    /// </summary>
    private int selectedPowerType;

    /// <summary>
    /// Records the singleton and the starting camera and canvas positions. Awake runs before any
    /// Start in the scene, so other scripts can use UI.manager from their Start.
    /// </summary>
    private void Awake()
    {
        manager = this;
        originalCamPos = mainCamera.transform.position;
        originalCanvasPos = canvas.transform.position;
    }

    /// <summary>
    /// Hides by alpha instead of deactivating, so the group's objects stay active. Clearing
    /// interactable and blocksRaycasts stops a hidden group from taking clicks meant for the
    /// screens under it.
    /// </summary>
    internal void ShowCG(CanvasGroup cg, bool show)
    {
        cg.alpha = show ? 1 : 0;
        cg.interactable = show;
        cg.blocksRaycasts = show;
    }

    /// <summary>
    /// For each hero, level and ball, instantiates the icon prefab twice: once into the dot
    /// container and once into the scroller. Only the scroller copy's Image is stored on the item,
    /// so unlock code can later swap its sprite from lockSprite to sprite. Each call appends
    /// another full set of icons.
    /// </summary>
    internal void FillSelectionScreens()
    {
        //place heroes icons on the hero selection screen
        foreach (Heroes hero in Hero.manager.heroes)
        {
            // Dot copy; no reference to it is kept.
            Instantiate(heroSelectionIconPrefab, heroSelectionDotContainer);
            Image image = Instantiate(heroSelectionIconPrefab, heroSelectionContainer).GetComponent<Image>();
            image.sprite = hero.sprite;
            hero.heroScrollerImage = image;
            if (!hero.unlocked)
                hero.heroScrollerImage.sprite = hero.lockSprite;
        }

        //place level icons on the level selection screen
        foreach (Levels level in Level.manager.levels)
        {
            Instantiate(levelSelectionIconPrefab, levelSelectionDotContainer);
            Image image = Instantiate(levelSelectionIconPrefab, levelSelectionContainer).GetComponent<Image>();
            image.sprite = level.sprite;
            level.levelScrollerImage = image;
            if (!level.unlocked)
                level.levelScrollerImage.sprite = level.lockSprite;
        }

        //place ball icons on the ball selection screen
        foreach (Balls ball in Ball.manager.balls)
        {
            Instantiate(ballSelectionIconPrefab, ballSelectionDotContainer);
            Image image = Instantiate(ballSelectionIconPrefab, ballSelectionContainer).GetComponent<Image>();
            image.sprite = ball.sprite;
            ball.ballScrollerImage = image;
            if (!ball.unlocked)
                ball.ballScrollerImage.sprite = ball.lockSprite;
        }

    }

    /// <summary>
    /// Clearing first means the new game starts on an empty stage.
    /// </summary>
    public void RestartGame()
    {
        MoveDownMonsters.manager.ClearStage();
        MoveDownMonsters.manager.StartGame();
    }

    /// <summary>
    /// Swaps the gift screen with the title screen. On show it re-arms the claim button and hides
    /// the reward until GiftReward reveals it.
    /// </summary>
    internal void ShowGiftCG(bool show)
    {
        ShowCG(giftCG, show);
        ShowTitleScreen(!show);

        if (show)
        {
            claimGiftRewardButtonGO.SetActive(true);
            // Rebind resets the animator to its initial state, so a button that played "explode"
            // last time appears fresh again.
            claimGiftRewardButtonGO.GetComponent<Animator>().Rebind();
            rewardWrapper.SetActive(false);
        }

        rewardBgEffectGO.SetActive(show);
        BackButton.manager.gameState = show ? GameState.GIFT : GameState.TITLE_SCREEN;
    }

    public void WatchAdForGIft()
    {
        Ads.manager.ShowRewardedAdForGift();
    }

    /// <summary>
    /// Only plays the "explode" animation; the reward itself is granted by GiftReward.
    /// </summary>
    public void OpenGift()
    {
        claimGiftRewardButtonGO.GetComponent<Animator>().SetTrigger("explode");
    }

    /// <summary>
    /// The random index chooses both the reward and the sprite shown, so the order of giftRewards
    /// must match the switch. For example, index 4 gives 5 stars and shows giftRewards[4]. If the
    /// array has more than 6 entries, indices from 6 up show a sprite but grant nothing.
    /// </summary>
    internal void GiftReward()
    {
        // The integer overload of Range excludes the maximum, so the result is 0 to Length-1.
        int giftIndex = UnityEngine.Random.Range(0, giftRewards.Length);
        switch (giftIndex)
        {
            case 0: AddCoins(50); break;
            case 1: AddCoins(100); break;
            case 2: AddCoins(250); break;
            case 3: AddStars(2); break;
            case 4: AddStars(5); break;
            case 5: AddStars(10); break;
        }

        rewardWrapper.SetActive(true);
        rewardWrapper.GetComponent<Animator>().Rebind();

        MyAudio.manager.PlaySound(MyAudio.manager.buyItem);
        rewardImage.sprite = giftRewards[giftIndex];
    }

    internal void StartPowerIconAnimRoutine()
    {
        powerAnimRoutine = StartCoroutine(PowerAnimRoutine());
    }

    internal void StopPowerIconAnimRoutine()
    {
        if(powerAnimRoutine != null) StopCoroutine(powerAnimRoutine);
    }

    /// <summary>
    /// Every 10 seconds, restarts the icon animation from its first frame when coins exceed the
    /// threshold. WaitForSeconds counts scaled time, so the wait halts while Time.timeScale is 0
    /// during a pause.
    /// </summary>
    IEnumerator PowerAnimRoutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(10);

            if (Data.manager.coins > minCoinForPoweIconZoomToStart)
            {
                powerIconAnim.Rebind();
            }

        }
    }

    #region Title Screen

    public void OpenLeaderboards()
    {
        LeaderboardManager.ShowLeaderboardUI();
    }

    public void ShowCredits(bool show)
    {
        ShowCG(creditsCG, show);
        ShowTitleScreen(!show);
        BackButton.manager.gameState = show ? GameState.CREDITS : GameState.TITLE_SCREEN;
    }

    /// <summary>
    /// Starts with whatever hero, level and ball data were last applied; the level info is taken
    /// out of title mode first.
    /// </summary>
    public void StartGameFromTitle()
    {
        ShowTitleScreen(false);
        gameObjects.SetActive(true);

        Level.manager.levelInfo.SetForTitle(false);
        MoveDownMonsters.manager.StartGame();
    }

    #endregion

    #region Hero Selection

    /// <summary>
    /// Applies the viewed hero's data before StartGame, so the run uses the hero on screen.
    /// </summary>
    private void StartGameFromHeroSelect()
    {
        selectionScreenCurrentStarsWrapper.SetActive(false);
        ShowCG(heroSelectCG, false);
        gameObjects.SetActive(true);

        Level.manager.levelInfo.SetForTitle(false);
        Hero.manager.SetHeroData(heroSelection.heroIndex);
        MoveDownMonsters.manager.StartGame();
    }

    
    /// <summary>
    /// Starts the game with an unlocked hero. For a locked hero it spends stars through AddStars
    /// with a negative amount; if that returns false, nothing changes. Buying does not start the
    /// game: the button switches to selectSprite and a second press starts it.
    /// </summary>
    public void SelectHero()
    {
        if(heroSelection.unlocked)
        {
            StartGameFromHeroSelect();
        }
        else
        {
            if(AddStars(-heroSelection.starsRequired))
            {
                MyAudio.manager.PlaySound(MyAudio.manager.buyItem);
                heroSelection.unlocked = true;

                // Balls with negative starsRequired are tied to a hero. The matching ball is
                // unlocked, its cost is set to 0 so it no longer counts as hero-locked, it is
                // equipped, and the ball scroller moves to it.
                foreach(Balls ball in Ball.manager.balls)
                {
                    if(ball.starsRequired < 0)
                    {
                        // Matching is by sprite asset name, ignoring case, so the ball's name
                        // sprite and the hero's name sprite must share a name.
                        if(ball.nameSprite.name.Equals(heroSelection.name.name, StringComparison.OrdinalIgnoreCase))
                        {
                            ball.unlocked = true;
                            ball.starsRequired = 0;
                            ball.ballScrollerImage.sprite = ball.sprite;
                            ballSelection = ball;
                            // The ball is unlocked by now, so SelectBall takes its equip branch
                            // and spends no stars.
                            SelectBall();
                            Data.manager.ballScroller.SetPage(ball.ballIndex);
                            Data.manager.ballScroller.SetPageSelection(ball.ballIndex);
                        }
                    }
                }

                heroSelection.heroScrollerImage.sprite = heroSelection.sprite;
                heroSelectedImage.sprite = selectSprite;
                heroUnlockBG.SetActive(false);
            }
        }
    }

    /// <summary>
    /// With _2X true, only the rewarded ad is requested and the popup stays open. Otherwise the
    /// stored time scale is restored and the popup closes.
    /// </summary>
    public void WelcomeBack(bool _2X)
    {
        if(_2X)
        {
            Ads.manager.ShowRewardedAdFor2xCoins();
        }
        else
        {
            Time.timeScale = tempTimeScale;
            welcomeBackPopup.SetActive(false);
            // The popup opens only on the title, so closing it goes back there.
            BackButton.manager.gameState = GameState.TITLE_SCREEN;
        }
    }

    /// <summary>
    /// Hiding the tutorial sets the state to NONE, not to a screen state.
    /// </summary>
    public void ShowTutorial(bool show)
    {
        BackButton.manager.gameState = show ? GameState.TUTORIAL : GameState.NONE;
        tutorial.SetActive(show);
    }
    #endregion

    #region Level Selection

    /// <summary>
    /// An unlocked level is applied and the view returns to hero select. Buying a locked level only
    /// unlocks it and stays on this screen.
    /// </summary>
    public void SelectLevel()
    {
        if (levelSelection.unlocked)
        {
            MyAudio.manager.PlayClickSound();
            Level.manager.SetLevelData(levelSelection.levelIndex);
            HeroSelectToLevelSelect(false);
        }
        else
        {
            if (AddStars(-levelSelection.starsRequired))
            {
                MyAudio.manager.PlaySound(MyAudio.manager.buyItem);
                levelSelection.unlocked = true;
                levelSelection.levelScrollerImage.sprite = levelSelection.sprite;
                levelSelectedImage.sprite = selectSprite;
                levelUnlockBG.SetActive(false);
            }
        }
    }

    #endregion

    #region Ball Selection

    /// <summary>
    /// Unlike heroes and levels, buying a ball also equips it straight away. Setting starsRequired
    /// to 0 keeps it from being read as hero-locked later.
    /// </summary>
    public void SelectBall()
    {
        if (ballSelection.unlocked)
        {
            MyAudio.manager.PlayClickSound();
            Ball.manager.SetBallData(ballSelection.ballIndex);
            ballSelectedImage.sprite = selectedSprite;
        }
        else
        {
            if (AddStars(-ballSelection.starsRequired))
            {
                MyAudio.manager.PlaySound(MyAudio.manager.buyItem);
                ballSelection.unlocked = true;
                ballSelection.starsRequired = 0;
                ballSelection.ballScrollerImage.sprite = ballSelection.sprite;
                Ball.manager.SetBallData(ballSelection.ballIndex);
                ballSelectedImage.sprite = selectedSprite;
                ballUnlockBG.SetActive(false);
            }
        }
    }

    #endregion

    #region In Game
    public void ContinueWithCoins()
    {
        // A failed payment leaves coins, the continue count and the game untouched.
        if(AddCoins(-ContinueCoinsCalculator.manager.GetCoinValue()))
        {
            // Counted only after payment succeeds, so a declined attempt does not add to the
            // calculator's count.
            ContinueCoinsCalculator.manager.count++;
            MoveDownMonsters.manager.Continue();
        }
    }

    public void ContinueWithAd()
    {
        Ads.manager.ShowRewardedAdForLife();
    }

    public void UsePowerWithAd()
    {
        Ads.manager.ShowRewardedAdForPower();
    }

    /// <summary>
    /// The back button stays disabled while the popup is shown.
    /// </summary>
    public void ShowAdCancelledPopup(bool show)
    {
        BackButton.manager.disableBack = show;
        ShowCG(adCancelledPopup, show);
    }

    /// <summary>
    /// On pause the current time scale is saved and set to 0. On resume a saved 0 falls back to 1,
    /// so two pause calls in a row (the second saving 0) still resume at normal speed; a saved 2
    /// resumes at 2.
    /// </summary>
    internal void ShowPauseGameCG(bool pause)
    {
        MyAudio.manager.PlayClickSound();

        if (pause)
        {
            MoveDownMonsters.manager.TurnOffWeatherEffect();

            tempTimeScale = Time.timeScale;
            Time.timeScale = 0;
            pauseScoreText.text = "Score " + Data.manager.score;
        }
        else
        {
            Time.timeScale = tempTimeScale == 0 ? 1 : tempTimeScale;
        }
        ShowCG(pauseGameCG, pause);
    }

    public void ShowGameOverPopup()
    {
        // The ad button appears only if no life video has been watched yet, and it can be pressed
        // only when a rewarded video is loaded.
        watchAdForLifeButton.gameObject.SetActive(false);
        if(Ads.manager.numVideoForLifeWatched < 1)
        {
            watchAdForLifeButton.gameObject.SetActive(true);
            watchAdForLifeButton.interactable = Ads.manager.rewardBasedVideo.IsLoaded();
        }

        numberOfCoinsForContinueText.text = ContinueCoinsCalculator.manager.GetCoinValue().ToString();
        // Enabled when the cost does not exceed coins: cost 100 with 100 coins is allowed, and
        // with 99 coins it is not.
        useCoinsForLifeButton.interactable = ContinueCoinsCalculator.manager.GetCoinValue() <= Data.manager.coins;

        // Marks the run as over and no longer started before the popup opens.
        MoveDownMonsters.manager.gameOver = true;
        Hero.manager.gameStarted = false;
        BackButton.manager.gameState = GameState.GAME_OVER;
        gameOverPopup.SetActive(true);
    }

    /// <summary>
    /// Refreshes the hero screen for the given index and caches that hero. The button is re-enabled
    /// at the start and disabled only for a locked hero the player can't afford. For example, 30
    /// required with 20 stars shows "Stars needed 30" and disables the button; with 40 stars it
    /// shows "Unlock using 30 stars". For unlocked heroes the text is left as it was.
    /// </summary>
    internal void SetHeroDataUI(int hero)
    {
        heroSelection = Hero.manager.heroes[hero];
        Button selectedButton = heroSelectedImage.GetComponent<Button>();
        selectedButton.interactable = true;
        if (heroSelection.unlocked)
        {
            heroSelectedImage.sprite = selectSprite;
        }
        else
        {
            heroSelectedImage.sprite = unlockSprite;
        }
        heroName.sprite = heroSelection.name;

        // Name sprites vary in size, so the image is resized to each sprite.
        heroName.SetNativeSize();

        heroPowersImage.sprite = heroSelection.powerUpMenuSprite;
        heroPowersInfoImage.sprite = heroSelection.powerUpInfoSprite;
        heroUnlockBG.SetActive(!heroSelection.unlocked);
        smallPowerImage.sprite = heroSelection.powerSprite1;
        mediumPowerImage.sprite = heroSelection.powerSprite2;
        largePowerImage.sprite = heroSelection.powerSprite3;
        smallPowerTargetNumberText.text = heroSelection.heroPowers.numSmallPowerTargets.ToString();
        mediumPowerLinesText.text = heroSelection.heroPowers.numMediumPowerTargetLines.ToString();

        if (heroSelection.unlocked == false)
        {
            if (heroSelection.starsRequired > Data.manager.stars)
            {
                starsRequiredText.text = "Stars needed " + heroSelection.starsRequired;
                selectedButton.interactable = false;
            }
            else
            {
                starsRequiredText.text = "Unlock using " + heroSelection.starsRequired + " stars";
            }
        }
    }

    /// <summary>
    /// Same flow as SetHeroDataUI for levels: cache, sprite, lock background, then affordability
    /// text and button state.
    /// </summary>
    internal void SetLevelDataUI(int level)
    {
        levelSelection = Level.manager.levels[level];
        Button selectedButton = levelSelectedImage.GetComponent<Button>();
        selectedButton.interactable = true;
        if (levelSelection.unlocked)
        {
            levelSelectedImage.sprite = selectSprite;
        }
        else
        {
            levelSelectedImage.sprite = unlockSprite;
        }

        levelNameImage.sprite = levelSelection.nameSprite;
        levelNameImage.SetNativeSize();

        levelUnlockBG.SetActive(!levelSelection.unlocked);

        if (levelSelection.unlocked == false)
        {
            if (levelSelection.starsRequired > Data.manager.stars)
            {
                levelStarsRequiredText.text = "Stars needed " + levelSelection.starsRequired;
                selectedButton.interactable = false;
            }
            else
            {
                levelStarsRequiredText.text = "Unlock using " + levelSelection.starsRequired + " stars";
            }
        }
    }

    /// <summary>
    /// Button sprite: selectedSprite for the equipped ball, selectSprite for other unlocked balls,
    /// unlockSprite for locked ones. When no ball is equipped, the sprite is left unchanged. A
    /// negative cost marks a ball that only SelectHero can unlock, so its button is disabled.
    /// </summary>
    internal void SetBallDataUI(int ball)
    {
        ballSelection = Ball.manager.balls[ball];
        Button selectedButton = ballSelectedImage.GetComponent<Button>();
        selectedButton.interactable = true;

        if (Ball.manager.selectedBall != null)
        {
            if (Ball.manager.selectedBall.ballIndex.Equals(ball))
            {
                ballSelectedImage.sprite = selectedSprite;
            }
            else
            {
                if (ballSelection.unlocked)
                {
                    ballSelectedImage.sprite = selectSprite;
                }
                else
                {
                    ballSelectedImage.sprite = unlockSprite;
                }
            }
        }

        ballNameImage.sprite = ballSelection.nameSprite;
        ballNameImage.SetNativeSize();

        ballUnlockBG.SetActive(!ballSelection.unlocked);

        if (ballSelection.unlocked == false)
        {
            if (ballSelection.starsRequired < 0)
            {
                ballStarsRequiredText.text = "Unlock hero to unlock ball";
                selectedButton.interactable = false;
            }
            else if (ballSelection.starsRequired > Data.manager.stars)
            {
                ballStarsRequiredText.text = "Stars needed " + ballSelection.starsRequired;
                selectedButton.interactable = false;
            }
            else
            {
                ballStarsRequiredText.text = "Unlock using " + ballSelection.starsRequired + " stars";
            }
        }
    }
    #endregion

    #region Menu Navigation

    /// <summary>
    /// Exactly one of the two screens is left visible.
    /// </summary>
    public void HeroSelectToLevelSelect(bool toLevel)
    {
        MyAudio.manager.PlayClickSound();
        BackButton.manager.gameState = toLevel ? GameState.LEVEL_SELECT : GameState.HERO_SELECT;
        ShowCG(heroSelectCG, !toLevel);
        ShowCG(levelSelectCG, toLevel);
    }

    public void ShowHeroPowersInfoScreen(bool show)
    {
        BackButton.manager.gameState = show ? GameState.POWERS_INFO: GameState.HERO_SELECT;
        selectionScreenCurrentStarsWrapper.SetActive(!show);
        ShowCG(heroPowersInfoCG, show);
    }

    /// <summary>
    /// The star counter is shown on level select and hidden on the title.
    /// </summary>
    public void LevelSelectToTitleScreen(bool toTitle)
    {
        MyAudio.manager.PlayClickSound();
        BackButton.manager.gameState = toTitle ? GameState.TITLE_SCREEN : GameState.LEVEL_SELECT;
        selectionScreenCurrentStarsWrapper.SetActive(!toTitle);
        ShowCG(levelSelectCG, !toTitle);
        ShowTitleScreen(toTitle);
    }

    public void BallSelectToTitleScreen(bool toTitle)
    {
        MyAudio.manager.PlayClickSound();
        BackButton.manager.gameState = toTitle ? GameState.TITLE_SCREEN : GameState.BALL_SELECT;
        selectionScreenCurrentStarsWrapper.SetActive(!toTitle);
        ShowCG(ballSelectCG, !toTitle);
        ShowTitleScreen(toTitle);
    }

    /// <summary>
    /// IAP data is loaded only when opening the shop, not when leaving it.
    /// </summary>
    public void ShopToTitleScreen(bool toTitle)
    {
        MyAudio.manager.PlayClickSound();
        BackButton.manager.gameState = toTitle ? GameState.TITLE_SCREEN : GameState.SHOP;
        if (!toTitle) IAP.manager.Load();
        ShowCG(shopCG, !toTitle);
        ShowTitleScreen(toTitle);
    }

    /// <summary>
    /// Tears down the run: weather off, world objects deactivated, stage cleared, level info back
    /// in title mode, then in-game UI swapped for the title.
    /// </summary>
    public void BackToTitleScreenFromGame()
    {
        MyAudio.manager.PlayMenuMusic();
        MoveDownMonsters.manager.TurnOffWeatherEffect();
        BackButton.manager.gameState = GameState.TITLE_SCREEN;
        gameObjects.SetActive(false);
        MoveDownMonsters.manager.ClearStage();
        Level.manager.levelInfo.SetForTitle(true);
        ShowCG(inGameCG, false);
        ShowTitleScreen(true);
    }

    /// <summary>
    /// The level object is the inverse of the title: active whenever the title is hidden.
    /// </summary>
    internal void ShowTitleScreen(bool show)
    {
        Level.manager.levelGameObject.SetActive(!show);
        ShowCG(titleScreenCG, show);

        if(show)
        {
            // The gift button is usable only when both the gift's video and the gift timer are
            // ready. Its animator is switched off along with it, so an unavailable button doesn't
            // animate.
            if (!Ads.manager.rewardBasedVideo.IsLoaded() || !GiftTimer.manager.giftAvailable)
            {
                watchAdForGiftButton.interactable = false;

                watchAdForGiftButton.GetComponent<Animator>().enabled = false;
            }
            else
            {
                watchAdForGiftButton.interactable = true;

                watchAdForGiftButton.GetComponent<Animator>().enabled = true;
            }
        }
    }
    #endregion

    #region Data Manipulation

    /// <summary>
    /// In add mode, a change that would go below zero is rejected. With 40 coins, -50 returns false
    /// and nothing is saved; -30 leaves 10, saves, and updates both texts. In set mode, val
    /// overwrites coins with no sign check and no save. Purchase methods depend on the false
    /// return.
    /// </summary>
    internal bool AddCoins(int val, bool add=true)
    {
        if(add)
        {
            if (Data.manager.coins + val >= 0)
            {
                Data.manager.coins += val;

                Data.manager.SaveData();

                // The chained assignment gives the top bar and the game-over screen the same
                // value.
                coinsText.text = gameOverScreenCurrentCoinsText.text = Data.manager.coins.ToString();
                return true;
            }
            return false;
        }
        else
        {
            Data.manager.coins = val;
            coinsText.text = gameOverScreenCurrentCoinsText.text = Data.manager.coins.ToString();
            return true;
        }
    }

    /// <summary>
    /// Same rules as AddCoins for stars; a false return is how SelectHero, SelectLevel and
    /// SelectBall detect too few stars.
    /// </summary>
    internal bool AddStars(int val, bool add = true)
    {

        if (add)
        {
            if (Data.manager.stars + val >= 0)
            {
                Data.manager.stars += val;
                Data.manager.SaveData();
                starsText.text = selectionScreenCurrentStarsText.text = Data.manager.stars.ToString();
                return true;
            }
            return false;
        }
        else
        {
            Data.manager.stars = val;
            starsText.text = selectionScreenCurrentStarsText.text = Data.manager.stars.ToString();
            return true;
        }
    }

    internal void SetBestScore(int val)
    {
        Data.manager.bestScore = val;

        Data.manager.SaveData();

        bestScoreText.text = gameOverScreenBestScoreText.text = Data.manager.bestScore.ToString();
    }

    /// <summary>
    /// Saves on both paths: SetBestScore saves when the score beats the best, and otherwise it
    /// saves directly. With a best of 100, a score of 95 plus 10 gives 105, which becomes the new
    /// best.
    /// </summary>
    internal void AddScore(int val)
    {
        Data.manager.score += val;

        if (Data.manager.score > Data.manager.bestScore) SetBestScore(Data.manager.score);
        else
        {
            Data.manager.SaveData();
        }

        scoreText.text = gameOverScreenScoreText.text = Data.manager.score.ToString();
    }

    /// <summary>
    /// The ObscuredInt converts implicitly to int for AddCoins.
    /// </summary>
    internal void CoinReward(ObscuredInt amount)
    {
        AddCoins(amount);
    }
    #endregion

    #region Power ups

    public void TriggerSmallPower()
    {
        ShowPowerUseType(0);
    }

    public void TriggerMediumPower()
    {
        ShowPowerUseType(1);
    }

    public void TriggerLargePower()
    {
        ShowPowerUseType(2);
    }

    /// <summary>
    /// The ad option is offered only when a video is loaded and this power type has not already
    /// been bought with an ad.
    /// </summary>
    internal void ShowPowerUseType(int powerType)
    {
        selectedPowerType = powerType;
        powerCostText.text = HeroPowers.PowerCost(powerType).ToString();
        BackButton.manager.gameState = GameState.USE_POWER;
        
        watchAdForPowerButton.interactable = Ads.manager.rewardBasedVideo.IsLoaded() && !HeroPowers.isPowerUsedByAd[powerType];
        ShowCG(powerCostCG, true);
    }

    /// <summary>
    /// An ad reward skips payment. A paid use goes through only if AddCoins accepts the deduction.
    /// The power-use state is left through BackPressed before the power fires.
    /// </summary>
    public void TriggerPower(bool isAdReward)
    {
        if (isAdReward || AddCoins(-HeroPowers.PowerCost(selectedPowerType)))
        {
            BackButton.manager.BackPressed();

            if(isAdReward)
            {
                // Ad uses and paid uses are tracked separately per power type.
                HeroPowers.isPowerUsedByAd[selectedPowerType] = true;
            }
            else
            {
                HeroPowers.powerUseCount[selectedPowerType]++;
            }

            switch (selectedPowerType)
            {
                case 0:
                    Hero.manager.selectedHero.heroPowers.TriggerSmallPower();
                    break;

                case 1:
                    Hero.manager.selectedHero.heroPowers.TriggerMediumPower();
                    break;

                case 2:
                    Hero.manager.selectedHero.heroPowers.TriggerLargePower();
                    break;
            }
        }
    }

    /// <summary>
    /// The disabler image is active exactly when input is disabled, and the power buttons follow
    /// the same flag.
    /// </summary>
    internal void EnableInput(bool enable)
    {
        inputDisablerImage.gameObject.SetActive(!enable);
        EnablePowers(enable);
    }

    /// <summary>
    /// Individual buttons are re-checked only when enabling; disabling just makes the whole group
    /// non-interactive.
    /// </summary>
    internal void EnablePowers(bool enable)
    {
        powersCG.interactable = enable;

        if(enable)
        {
            CheckIfPowersUsable();
        }
    }

    /// <summary>
    /// Recurses over indices 0, 1 and 2 and stops at 3. A button is disabled only when coins can't
    /// cover the cost and the ad for that power is already used. With 20 coins, a cost of 50 and
    /// the ad unused, the button stays interactable.
    /// </summary>
    internal void CheckIfPowersUsable(int powerIndex = 0)
    {
        if (powerIndex == 3) return;

        if (Data.manager.coins < HeroPowers.PowerCost(powerIndex) && HeroPowers.isPowerUsedByAd[powerIndex])
        {
            powerButtons[powerIndex].interactable = false;
        }
        else
        {
            powerButtons[powerIndex].interactable = true;
        }

        CheckIfPowersUsable(powerIndex + 1);
    }
    #endregion

}
