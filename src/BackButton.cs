/*
 * Turns the Escape key, which is the Android back button, into an action that depends on
 * gameState. Other code must keep gameState current as screens change. Update polls the key every
 * frame and calls BackPressed, which is public. When the app resumes on the title screen, it may
 * switch to the welcome-back popup.
 */
using UnityEngine;

public class BackButton : MonoBehaviour
{
    public static BackButton manager;

    internal bool disableBack = false;
    internal GameState gameState = GameState.TITLE_SCREEN;
    /// <summary>
    /// Copied back into gameState when the shop popup is closed with back.
    /// </summary>
    internal GameState prevGameState = GameState.TITLE_SCREEN;

    void Awake()
    {
        manager = this;
        disableBack = false;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackPressed();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Handles resuming on the title screen. The welcome-back popup appears only if its
        // rewarded video is loaded and double coins are not already active. Otherwise the title
        // stays as it was.
        if (!pause && gameState == GameState.TITLE_SCREEN)
        {
            if (Ads.manager.rewardBasedVideo.IsLoaded() && MoveDownMonsters.manager.coinMultiplier == 1)
            {
                gameState = GameState.WELCOME_BACK;
                UI.manager.welcomeBackPopup.SetActive(true);
                UI.manager.tempTimeScale = Time.timeScale;
            }
        }
    }

    public void BackPressed()
    {
        // While disableBack is set, the back key does nothing.
        if (disableBack) return;
        // Any state without a case, such as WELCOME_BACK, is ignored. The cases that close a
        // screen through UI leave gameState unchanged here.
        switch (gameState)
        {
            case GameState.TUTORIAL:
                UI.manager.ShowTutorial(false);
                break;
            // Back is deliberately ignored while the gift screen is open.
            case GameState.GIFT:
                break;
            case GameState.SHOP_POPUP:
                gameState = prevGameState;
                IAP.manager.ClosePopup();
                break;
            // In game, back pauses. Pressing back again while paused resumes play and turns the
            // weather effect back on.
            case GameState.IN_GAME:
                gameState = GameState.PAUSE_GAME;
                UI.manager.ShowPauseGameCG(true);
                break;
            case GameState.PAUSE_GAME:
                gameState = GameState.IN_GAME;
                UI.manager.ShowPauseGameCG(false);
                MoveDownMonsters.manager.TurnOnWeatherEffect();
                break;
            // On the title screen, back calls moveTaskToBack on the Android activity. This puts
            // the app in the background rather than quitting it.
            case GameState.TITLE_SCREEN:
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject>("currentActivity");
                obj.Call<bool>("moveTaskToBack", true);
                break;
            case GameState.HERO_SELECT:
                UI.manager.HeroSelectToLevelSelect(true);
                break;
            case GameState.LEVEL_SELECT:
                UI.manager.LevelSelectToTitleScreen(true);
                break;
            case GameState.BALL_SELECT:
                UI.manager.BallSelectToTitleScreen(true);
                break;
            case GameState.SHOP:
                UI.manager.ShopToTitleScreen(true);
                break;
            case GameState.CREDITS:
                UI.manager.ShowCredits(false);
                break;
            // Back closes the power-cost panel and returns to play.
            case GameState.USE_POWER:
                gameState = GameState.IN_GAME;
                UI.manager.ShowCG(UI.manager.powerCostCG, false);
                break;
            case GameState.POWERS_INFO:
                UI.manager.ShowHeroPowersInfoScreen(false);
                break;
        }
    }
}
