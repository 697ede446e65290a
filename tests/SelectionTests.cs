/*
 * Checks that progress is saved and that the level, hero and ball screens work, by driving the
 * title menus with typed commands and reading the show dump. Stars sets the star count through the
 * debug panel's command. Several tests unlock an item, Restart on the same saved data, and check
 * that coins, stars, unlocks and choices come back. The expected icon, dot and button strings
 * follow the star costs in the class summary, so changing the scene's costs changes them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Saved data, and the level, hero and ball screens. Scene: heroes need 0 and 3 stars,
/// levels 0, 2 and 4, balls 0, 2 and hero 1's own.</summary>
public class SelectionTests : Play
{
    void Stars(int n) => Run("click CheatDemo.OnGemsChange " + n);

    [Fact]
    public void StartBringsBackSavedNumbersAndFillsScreens()
    {
        // Sets the numbers, then restarts to show they were saved.
        Run("click CheatDemo.OnGoldChange 12");
        Stars(3);
        UI.manager.AddScore(7);
        Restart();
        string s = Run("show");
        Assert.Contains("state: TITLE_SCREEN", s);
        Assert.Contains("shown: titleScreen\n", s);
        Assert.Contains("coins: 12\n", s);
        Assert.Contains("stars: 3\n", s);
        Assert.Contains("bestScore: 7\n", s);
        Assert.Contains("playing: menuMusic", s);
        s = Run("click UI.LevelSelectToTitleScreen false", "click UI.SelectLevel", "show");
        // Hero 1 stays locked until it is unlocked with stars, even with 3 stars in hand.
        Assert.Contains("heroIcons: hero0 heroLock\n", s);
        Assert.Contains("heroDots: selectedDot dot\n", s);
        s = Run("key escape", "key escape", "click UI.BallSelectToTitleScreen false", "show");
        Assert.Contains("ballIcons: ball0 ballLock ballLock\n", s);
        Assert.Contains("ballDots: selectedDot dot dot\n", s);
        s = Run("key escape", "click UI.LevelSelectToTitleScreen false", "show");
        Assert.Contains("levelIcons: level0 levelLock levelLock\n", s);
        Assert.Contains("levelDots: selectedDot dot dot\n", s);
    }

    [Fact]
    public void LevelUnlockedWithStarsStaysAndIsChosen()
    {
        Stars(5);
        // The next page is level 1, which costs 2 stars.
        string s = Run("click UI.LevelSelectToTitleScreen false", "click LevelScroller.NextPage", "show");
        Assert.Contains("state: LEVEL_SELECT", s);
        Assert.Contains("levelName: levelName1", s);
        Assert.Contains("levelStarsRequired: Unlock using 2 stars", s);
        s = Run("click UI.SelectLevel", "show");
        Assert.Contains("levelIcons: level0 level1 levelLock\n", s);
        // Unlocking spent 2 of the 5 stars, which leaves 3.
        Assert.Contains("starsOnSelection: 3\n", s);
        Restart();
        s = Run("click UI.LevelSelectToTitleScreen false", "click LevelScroller.NextPage", "show");
        // After the restart, level 1 is still unlocked, so its button selects it.
        Assert.Contains("levelSelectButton: select\n", s);
        s = Run("click UI.SelectLevel", "show");
        Assert.Contains("state: HERO_SELECT", s);
        Assert.Contains("shown: heroSelect", s);
        Assert.Contains("chosen: heroName0, levelName1, ball0", s);
    }

    [Fact]
    public void TooFewStarsUnlockNothing()
    {
        Stars(1);
        string s = Run("click UI.LevelSelectToTitleScreen false", "click LevelScroller.NextPage", "click UI.SelectLevel", "show");
        // The button is off, and the text says how many stars are needed.
        Assert.Contains("levelSelectButton: unlock (off)", s);
        Assert.Contains("levelStarsRequired: Stars needed 2", s);
        Assert.Contains("levelIcons: level0 levelLock levelLock\n", s);
        // Back on level 0, selecting leads to hero select, where hero 1 needs 3.
        s = Run("click LevelScroller.PreviousPage", "click UI.SelectLevel", "click HeroScroller.NextPage", "click UI.SelectHero", "show");
        Assert.Contains("heroSelectButton: unlock (off)", s);
        Assert.Contains("heroStarsRequired: Stars needed 3", s);
        Assert.Contains("heroIcons: hero0 heroLock\n", s);
        Assert.Contains("state: HERO_SELECT", s);
        // Ball 1 needs 2 stars.
        s = Run("key escape", "key escape", "click UI.BallSelectToTitleScreen false", "click BallScroller.NextPage", "click UI.SelectBall", "show");
        Assert.Contains("ballSelectButton: unlock (off)", s);
        Assert.Contains("ballStarsRequired: Stars needed 2", s);
        Assert.Contains("ballIcons: ball0 ballLock ballLock\n", s);
        // Nothing was spent.
        Assert.Contains("stars: 1\n", s);
    }

    [Fact]
    public void HeroUnlockedWithItsBallStartsTheGame()
    {
        // 3 stars pay exactly for hero 1, which leaves 0.
        Stars(3);
        string s = Run("click UI.LevelSelectToTitleScreen false", "click UI.SelectLevel", "click HeroScroller.NextPage", "show");
        Assert.Contains("heroName: heroName1", s);
        Assert.Equal("powers1", UI.manager.heroPowersImage.sprite.name);
        Assert.Contains("heroStarsRequired: Unlock using 3 stars", s);
        s = Run("click UI.ShowHeroPowersInfoScreen true", "show");
        Assert.Contains("state: POWERS_INFO", s);
        Assert.Contains(" heroPowersInfo", s);
        s = Run("key escape", "click UI.SelectHero", "show");
        Assert.Contains("state: HERO_SELECT", s);
        Assert.DoesNotContain(" heroPowersInfo", s);
        Assert.Contains("heroIcons: hero0 hero1\n", s);
        Assert.Contains("starsOnSelection: 0\n", s);
        // Its own ball came with it and is now the chosen one
        Assert.True(Ball.manager.balls[2].unlocked);
        Assert.Same(Ball.manager.balls[2], Ball.manager.selectedBall);
        // Selecting an unlocked hero starts the game.
        s = Run("click UI.SelectHero", "show");
        Assert.Contains("state: IN_GAME", s);
        Assert.Contains("grid: 1 lines made", s);
        Assert.Same(Hero.manager.heroes[1], Hero.manager.selectedHero);
        Assert.True(Hero.manager.heroes[1].heroPowers.gameObject.activeSelf);
        Assert.False(Hero.manager.heroes[0].heroPowers.gameObject.activeSelf);
    }

    [Fact]
    public void ChosenBallIsTheOneShot()
    {
        // 2 stars pay for ball 1.
        Stars(2);
        string s = Run("click UI.BallSelectToTitleScreen false", "click BallScroller.NextPage", "click UI.SelectBall", "show");
        Assert.Contains("ballSelectButton: selected", s);
        Assert.Contains("ballIcons: ball0 ball1 ballLock\n", s);
        Assert.Contains("chosen: heroName0, levelName0, ball1", s);
        // Either unlocked ball can be chosen back and forth.
        Assert.Contains("chosen: heroName0, levelName0, ball0", Run("click BallScroller.PreviousPage", "click UI.SelectBall", "show"));
        Assert.Contains("chosen: heroName0, levelName0, ball1", Run("click BallScroller.NextPage", "click UI.SelectBall", "show"));
        Stars(5);
        s = Run("click BallScroller.NextPage", "show");
        // Ball 2 cannot be bought with stars, even with 5 in hand.
        Assert.Contains("ballStarsRequired: Unlock hero to unlock ball", s);
        Assert.Contains("ballSelectButton: unlock (off)", s);
        // Two touches aim, and the release fires with the chosen ball.
        Run("key escape", "click UI.StartGameFromTitle", "wait 1", "touch 540 1500", "touch 600 1500", "release", "wait 0.3");
        GameObject ball = Hero.manager.cannonPooler.pooledObjects.First(b => b.activeSelf);
        Assert.Equal("ball1", ball.GetComponent<SpriteRenderer>().sprite.name);
        // The fired ball carries ball 1's sprite and trail colour.
        Assert.Equal(new Color(1, 0.5f, 0), ball.GetComponent<TrailRenderer>().startColor);
    }

    [Fact]
    public void DebugPanelSetsNumbersAndResets()
    {
        // Inputs that are not numbers leave the coins and stars as they were.
        string s = Run("click CheatDemo.Enable true", "click CheatDemo.OnGoldChange 500", "click CheatDemo.OnGemsChange 4",
            "click CheatDemo.OnGoldChange abc", "click CheatDemo.OnGemsChange 1x", "show");
        Assert.Contains(" cheatPanel", s);
        Assert.Contains("coins: 500\n", s);
        Assert.Contains("stars: 4\n", s);
        Assert.Equal(500, (int)Data.manager.coins);
        Assert.Equal(4, (int)Data.manager.stars);
        // A reset from level select goes back to the title with coins and stars at 0.
        s = Run("click CheatDemo.Enable false", "click UI.LevelSelectToTitleScreen false", "click LevelScroller.NextPage", "click UI.SelectLevel",
            "click CheatDemo.ResetPrefs", "show");
        Assert.DoesNotContain(" cheatPanel", s);
        Assert.Contains("state: TITLE_SCREEN", s);
        Assert.Contains("coins: 0\n", s);
        Assert.Contains("stars: 0\n", s);
        s = Run("click UI.LevelSelectToTitleScreen false", "show");
        // The reset locked level 1 again.
        Assert.Contains("levelIcons: level0 levelLock levelLock\n", s);
    }

    [Fact]
    public void ProgressAndChoicesOutliveARestart()
    {
        Run("click CheatDemo.OnGoldChange 40");
        Stars(5);
        // 5 stars buy level 1 (2) and hero 1 (3), which leaves 0; each second click selects what
        // was just unlocked.
        Run("click UI.LevelSelectToTitleScreen false", "click LevelScroller.NextPage", "click UI.SelectLevel", "click UI.SelectLevel",
            "click HeroScroller.NextPage", "click UI.SelectHero", "click UI.SelectHero", "click UI.BackToTitleScreenFromGame");
        Restart();
        string s = Run("show");
        Assert.Contains("coins: 40\n", s);
        Assert.Contains("stars: 0\n", s);
        // Hero 1's own ball was chosen along with the hero.
        Assert.Contains("chosen: heroName1, levelName1, ball2", s);
        Assert.True(Hero.manager.heroes[1].unlocked);
        Assert.True(Hero.manager.heroes[1].heroPowers.gameObject.activeSelf);
        // The hero's own ball comes back unlocked and chosen
        s = Run("click UI.BallSelectToTitleScreen false", "show");
        Assert.Contains("ballName: heroName1", s);
        Assert.Contains("ballSelectButton: selected\n", s);
        // The hero's ball shows as unlocked, and no star cost is listed for it.
        Assert.Contains("ballIcons: ball0 ballLock ball2\n", s);
        Assert.DoesNotContain("ballStarsRequired", s);
    }
}
