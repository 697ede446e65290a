using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Loads the saved progress at start and saves it. Scene order wakes UI, Hero, Level and Ball
/// before this, and starts every HeroPowers after it.
/// </summary>
public class Data : MonoBehaviour
{
    internal static Data manager;
    internal ObscuredInt coins, stars, bestScore;
    internal int score;
    public HeroScroller heroScroller;
    public LevelScroller levelScroller;
    public BallScroller ballScroller;

    void Awake()
    {
        manager = this;
        coins = ObscuredPrefs.GetInt("coins", 0);
        stars = ObscuredPrefs.GetInt("stars", 0);
        bestScore = ObscuredPrefs.GetInt("bestScore", 0);
        // Unsaved items keep the unlock the scene gives them.
        foreach (Heroes hero in Hero.manager.heroes)
            hero.unlocked = ObscuredPrefs.GetBool("hero_" + hero.name.name, hero.unlocked);
        foreach (Levels level in Level.manager.levels)
            level.unlocked = ObscuredPrefs.GetBool("level_" + level.nameSprite.name, level.unlocked);
        foreach (Balls ball in Ball.manager.balls)
        {
            ball.unlocked = ObscuredPrefs.GetBool(ball.ballID, ball.unlocked);
            // As in UI.SelectHero, an unlocked hero's ball is no longer tied to its hero.
            if (ball.unlocked) ball.starsRequired = 0;
        }
        int h = ObscuredPrefs.GetInt("hero", 0), l = ObscuredPrefs.GetInt("level", 0), b = ObscuredPrefs.GetInt("ball", 0);

        UI ui = UI.manager;
        ui.coinsText.text = ui.gameOverScreenCurrentCoinsText.text = coins.ToString();
        ui.starsText.text = ui.selectionScreenCurrentStarsText.text = stars.ToString();
        ui.bestScoreText.text = ui.gameOverScreenBestScoreText.text = bestScore.ToString();
        ui.FillSelectionScreens();

        // HeroPowers.Start needs the selected hero.
        Hero.manager.SetHeroData(h);
        Level.manager.SetLevelData(l);
        Ball.manager.SetBallData(b);
        heroScroller.SetPage(h); heroScroller.SetPageSelection(h);
        levelScroller.SetPage(l); levelScroller.SetPageSelection(l);
        ballScroller.SetPage(b); ballScroller.SetPageSelection(b);
    }

    internal void SaveData()
    {
        ObscuredPrefs.SetInt("coins", coins);
        ObscuredPrefs.SetInt("stars", stars);
        ObscuredPrefs.SetInt("bestScore", bestScore);
        foreach (Heroes hero in Hero.manager.heroes)
            ObscuredPrefs.SetBool("hero_" + hero.name.name, hero.unlocked);
        foreach (Levels level in Level.manager.levels)
            ObscuredPrefs.SetBool("level_" + level.nameSprite.name, level.unlocked);
        foreach (Balls ball in Ball.manager.balls)
            ObscuredPrefs.SetBool(ball.ballID, ball.unlocked);
        ObscuredPrefs.SetInt("hero", Hero.manager.selectedHero.heroIndex);
        ObscuredPrefs.SetInt("level", Level.manager.selectedLevel.levelIndex);
        ObscuredPrefs.SetInt("ball", Ball.manager.selectedBall.ballIndex);
        ObscuredPrefs.Save();
    }

    private void OnApplicationPause(bool pause)
    {
        // The selection screens change unlocks and choices without saving; they are kept here.
        if (pause) SaveData();
    }
}
