/*
 * Drives a started game through typed commands and checks the monster grid, shooting, pick-ups,
 * speed, powers, pause and game over. Most tests call NewGame to start from the title and empty
 * the monster list. They then place items with Put at chosen rows and columns, so each assertion
 * rests only on what the test placed. Short accessors reach the singleton managers the tests read.
 * Shoot plays one whole turn, and Bar reads the one health bar shown. Expected coins, score and
 * line numbers come from the items placed and the power and continue costs paid.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 2 to 9 (play, shots, pick-ups, speed, powers, pause, game over) and the grid's rules.
/// </summary>
public class GridTests : Play
{
    static MoveDownMonsters G => MoveDownMonsters.manager;
    static Hero H => Hero.manager;
    static UI U => UI.manager;
    static int Coins => Data.manager.coins;

    // A new game on an empty grid
    void NewGame()
    {
        Run("click UI.StartGameFromTitle");
        // Starts from the title, then hides and forgets the line the new game made, so only items
        // placed by Put stay on the grid.
        G.monstersOnScreen.ForEach(m => m.gameObject.SetActive(false));
        G.monstersOnScreen.Clear();
    }

    // Pool 0-2: monsters of size 1, 2, 4; 3: coin; 4: cannon pick-up. Its top cell at that row (0 = newest line).
    MonsterHealth Put(int pool, int row, int col, int hp = 0)
    {
        // Indexes below 3 pick a monster pool, 3 picks the coin pool, and any value of 4 or more
        // picks the cannon pick-up pool.
        PoolerScript p = pool < 3 ? G.monsterPoolers[pool] : pool == 3 ? G.coinPooler : G.cannonPickUpPooler;
        MonsterHealth m = p.GetActivePooledObject().GetComponent<MonsterHealth>();
        // Row 0 is line lineNumber - 1 and each row down is one line older; at lineNumber 1, row 2
        // is line -2.
        m.Place(G.lineNumber - 1 - row, col, hp);
        G.monstersOnScreen.Add(m);
        // Column 3 lies at x 0. y is 5.5 minus the row minus half the size: a size-1 item in row 2
        // sits at 3, and a size-2 item in row 0 at 4.5.
        m.Move(new Vector3(col - 3, 5.5f - row - (int)m.monsterSize / 2f));
        return m;
    }

    // A turn: aim up the middle column, release, wait till the next line
    void Shoot() => Run("touch 540 1500", "release", "wait 5");

    // The health on the one hp bar shown
    static string Bar() => U.hpBarPooler.pooledObjects.Single(o => o.activeSelf).GetComponentInChildren<TMPro.TextMeshProUGUI>().text;

    [Fact]
    public void PlayFromTitleStartsANewGame()
    {
        // Left from an earlier game
        Data.manager.score = 9;
        // Leftovers of an earlier game, which the new game must reset to score 0 and one cannon.
        H.AddCannons(2);
        string s = Run("click UI.StartGameFromTitle", "show");
        Assert.Contains("state: IN_GAME", s);
        Assert.Contains("shown: inGame powers\n", s);
        Assert.Equal(0, Data.manager.score);
        Assert.Equal(1, (int)H.cannonAmount);
        Assert.Equal(1, G.lineNumber);
        Assert.NotEmpty(G.monstersOnScreen);
        Assert.All(G.monstersOnScreen, m => Assert.Equal(0, m.lineNumber));
        Assert.True(H.canShoot && H.gameStarted);
    }

    [Fact]
    public void ShotsBounceDamageKillAndBringTheNextLine()
    {
        NewGame();
        H.AddCannons(1);
        // Both monsters are in column 3: the 1-health one two rows down at y 3, and the 3-health
        // one on the newest line at y 5.
        MonsterHealth weak = Put(0, 2, 3, 1), strong = Put(0, 0, 3, 3);
        // A touch without a release only aims and shows the line and its target.
        Run("touch 560 1500");
        // The line ends where the ball meets the first monster's bottom
        Assert.True(H.lineRenderer.enabled && H.target.enabled);
        // The weak monster's centre is at y 3, so the target is expected just below it, at 2.4.
        Assert.Equal(2.4f, H.target.transform.position.y, 2);
        Run("release", "wait 1.2");
        // The first ball kills the weak one, the second hits the strong one through the gap
        Assert.DoesNotContain(weak, G.monstersOnScreen);
        // The surviving monster had 3 health and took one hit, which leaves 2, and its bar shows
        // that.
        Assert.Equal(2, strong.health);
        Assert.Equal("2", Bar());
        // One kill adds one to the score, the best score and the score text.
        Assert.Equal(1, Data.manager.score);
        Assert.Equal(1, (int)Data.manager.bestScore);
        Assert.Equal("1", U.scoreText.text);
        Run("wait 4");
        // After the balls come back, the hero is expected between x 0.2 and 0.35.
        Assert.InRange(H.anim.transform.position.x, 0.2f, 0.35f);
        Assert.Equal(2, G.lineNumber);
        Assert.Equal(4, strong.transform.position.y, 2);
        Assert.Contains(G.monstersOnScreen, m => m.lineNumber == 1);
        Assert.True(H.canShoot);
    }

    [Fact]
    public void TouchBelowAimHeightOrOnUIShootsNothing()
    {
        NewGame();
        // Two touch heights, one for each case in the test's name; neither may start a shot.
        foreach (string y in new[] { "420", "1860" })
        {
            Run("touch 540 " + y, "release", "wait 1");
            Assert.False(H.lineRenderer.enabled);
            Assert.True(H.canShoot);
            // No ball in the pool is active, so nothing was fired.
            Assert.DoesNotContain(H.cannonPooler.pooledObjects, b => b.activeSelf);
        }
    }

    [Fact]
    public void PickUpsPayCoinsAddBallsThenDamage()
    {
        NewGame();
        // With the multiplier at 2, one coin pick-up pays 2.
        G.coinMultiplier = 2;
        // A cannon pick-up in row 1 and a coin above it in row 0, both in column 3, where Shoot
        // aims.
        Put(4, 1, 3);
        Put(3, 0, 3);
        Shoot();
        Assert.Equal(2, Coins);
        Assert.Equal(2, (int)H.cannonAmount);
        Assert.Equal("2", U.cannonsText.text);
        // Coins are saved, so a restart on the same data still has 2.
        Restart();
        Assert.Equal(2, Coins);
        // Past the most balls, the extra ball raises the damage
        NewGame();
        // This gives 1 + 4 = 5 balls; the pick-up leaves the count at 5 and raises the damage
        // instead.
        H.AddCannons(4);
        Put(4, 0, 3);
        Shoot();
        Assert.Equal(5, (int)H.cannonAmount);
        Assert.True(H.lowerDamageGO.activeSelf);
        Assert.Equal("2", H.higherDamageText.text);
        Assert.Equal("6", H.damageBarNumBallsText.text);
    }

    [Fact]
    public void SpeedUpThenStopBringsTheNextLine()
    {
        NewGame();
        H.AddCannons(2);
        // The 0.3 s wait leaves balls in flight when speed-up is pressed with factor 2.
        Run("touch 540 1500", "release", "wait 0.3", "click Hero.SpeedUp 2");
        Assert.Equal(2, Time.timeScale);
        // Stop must remove every ball, end the turn with the next line and bring the time scale
        // back to 1.
        Run("click Hero.Stop");
        Assert.DoesNotContain(H.cannonPooler.pooledObjects, b => b.activeSelf);
        Assert.Equal(2, G.lineNumber);
        Assert.Equal(1, Time.timeScale);
        Assert.True(H.canShoot);
    }

    [Fact]
    public void PowersCostCoinsThatDouble()
    {
        NewGame();
        // 300 coins cover the first two strikes, 75 + 150, but not a third at 300.
        Run("click CheatDemo.OnGoldChange 300");
        // Sizes 1, 2 and 4 in columns 0 to 2 of the newest line, with 5, 4 and 8 health.
        MonsterHealth one = Put(0, 0, 0, 5), two = Put(1, 0, 1, 4), four = Put(2, 0, 2, 8);
        Run("click UI.TriggerSmallPower");
        Assert.Equal("75", U.powerCostText.text);
        Assert.Equal(1, U.powerCostCG.alpha);
        // Three strikes: the single-cell monster dies, the two-cell one loses half of its health twice
        Run("click UI.TriggerPower false", "wait 1.5");
        // 300 - 75 = 225, and two kills give score 2.
        Assert.Equal(225, Coins);
        Assert.Equal(new[] { four }, G.monstersOnScreen);
        Assert.Equal(2, Data.manager.score);
        Run("click UI.TriggerSmallPower");
        Assert.Equal("150", U.powerCostText.text);
        // The four-cell one loses a quarter of its health at each strike
        Run("click UI.TriggerPower false", "wait 1.5");
        Assert.Equal(75, Coins);
        // Each strike takes a quarter of 8, so three strikes take 6 and leave 2.
        Assert.Equal(2, four.health);
        Assert.Equal("2", Bar());
        // The third power costs 300, more than the 75 left, so coins and health stay as they were.
        Run("click UI.TriggerSmallPower", "click UI.TriggerPower false", "wait 1.5");
        Assert.Equal(75, Coins);
        Assert.Equal(2, four.health);
        // Back closes the cost panel and returns to play.
        Run("key escape");
        Assert.Equal(0, U.powerCostCG.alpha);
        Assert.Equal(GameState.IN_GAME, BackButton.manager.gameState);
    }

    [Fact]
    public void PowerByVideoOnceAGame()
    {
        NewGame();
        MonsterHealth a = Put(0, 0, 0, 5);
        Run("click UI.TriggerLargePower");
        // The video power is free and is offered once a game.
        Assert.True(U.watchAdForPowerButton.interactable);
        Run("click UI.UsePowerWithAd", "wait 2");
        Assert.DoesNotContain(a, G.monstersOnScreen);
        Assert.Equal(0, Coins);
        Run("click UI.TriggerLargePower");
        // After one use, the video button stays off for the rest of the game.
        Assert.False(U.watchAdForPowerButton.interactable);
        a = Put(0, 0, 0, 5);
        // With the next video set to close early, asking for a power by video leaves the monster
        // alive and shows the cancel popup.
        Run("key escape", "video early", "click UI.TriggerSmallPower", "click UI.UsePowerWithAd", "wait 2");
        Assert.Contains(a, G.monstersOnScreen);
        Assert.Equal(1, U.adCancelledPopup.alpha);
    }

    [Fact]
    public void PauseStopsAndResumesAtItsSpeed()
    {
        NewGame();
        U.AddScore(3);
        // Pauses with balls in flight at speed 2.
        Run("touch 540 1500", "release", "wait 0.5", "click Hero.SpeedUp 2", "key escape");
        Vector3 ball = H.cannonPooler.pooledObjects.First(o => o.activeSelf).transform.position;
        Run("wait 1");
        // A paused ball keeps its exact position through a second of waiting.
        Assert.Equal(ball, H.cannonPooler.pooledObjects.First(o => o.activeSelf).transform.position);
        Assert.Equal(GameState.PAUSE_GAME, BackButton.manager.gameState);
        Assert.Equal(1, U.pauseGameCG.alpha);
        // The pause screen shows the 3 points added before.
        Assert.Equal("Score 3", U.pauseScoreText.text);
        Run("key escape");
        // Resuming restores the speed chosen before the pause, not 1.
        Assert.Equal(2, Time.timeScale);
        Assert.Equal(0, U.pauseGameCG.alpha);
        // The pause button does as back
        Run("click BackButton.BackPressed");
        // The time scale is 0 while paused.
        Assert.Equal(0, Time.timeScale);
        Run("click BackButton.BackPressed");
        Assert.Equal(2, Time.timeScale);
        Assert.Equal(GameState.IN_GAME, BackButton.manager.gameState);
    }

    // A monster on the bottom line ends the game at the next line
    void Over()
    {
        // 99 health keeps it alive through the turn's shot.
        Put(0, 7, 0, 99);
        Shoot();
        Assert.True(G.gameOver && U.gameOverPopup.activeSelf);
        Assert.Equal(GameState.GAME_OVER, BackButton.manager.gameState);
    }

    void InGame()
    {
        // Checks that play goes on: no game over, the in-game state and shooting allowed.
        Assert.False(G.gameOver || U.gameOverPopup.activeSelf);
        Assert.Equal(GameState.IN_GAME, BackButton.manager.gameState);
        Assert.True(H.canShoot);
    }

    [Fact]
    public void GameOverAndContinue()
    {
        NewGame();
        Run("click CheatDemo.OnGoldChange 300");
        Over();
        // The first continue costs 250, which leaves 50 of the 300.
        Assert.Equal("250", U.numberOfCoinsForContinueText.text);
        Assert.True(U.useCoinsForLifeButton.interactable && U.watchAdForLifeButton.gameObject.activeSelf);
        Run("click UI.ContinueWithCoins");
        Assert.Equal(50, Coins);
        InGame();
        Over();
        // The second continue costs 500, more than the 50 left, so its button is off and a click
        // changes nothing.
        Assert.Equal("500", U.numberOfCoinsForContinueText.text);
        Assert.False(U.useCoinsForLifeButton.interactable);
        Run("click UI.ContinueWithCoins");
        Assert.Equal(50, Coins);
        Assert.True(G.gameOver);
        // A video closed early gives no continue.
        Run("video early", "click UI.ContinueWithAd");
        Assert.Equal(1, U.adCancelledPopup.alpha);
        Assert.True(G.gameOver && U.gameOverPopup.activeSelf);
        // After the cancel popup closes, a full video continues the game.
        Run("click UI.ShowAdCancelledPopup false", "video full", "click UI.ContinueWithAd");
        InGame();
        Over();
        // After the video continue has been used, its button is hidden at the next game over.
        Assert.False(U.watchAdForLifeButton.gameObject.activeSelf);
        Run("click UI.RestartGame");
        InGame();
        Assert.Equal(0, Data.manager.score);
        // Restart resets the score and the line count.
        Assert.Equal(1, G.lineNumber);
        Run("click UI.BackToTitleScreenFromGame");
        Assert.Equal(GameState.TITLE_SCREEN, BackButton.manager.gameState);
        Assert.Equal(1, U.titleScreenCG.alpha);
        Assert.Empty(G.monstersOnScreen);
    }

    [Fact]
    public void BottomLineEndsTheGameAndContinueMakesRoom()
    {
        NewGame();
        // The size-4 monster covers rows 3 to 6, the size-2 one rows 2 to 3, and the coin sits on
        // row 7, the bottom line.
        MonsterHealth tall = Put(2, 3, 0, 9), keep = Put(1, 2, 1, 9), coin = Put(3, 7, 2);
        G.CreateLine();
        // The tall one's bottom reaches the bottom line: a warning; the coin there leaves
        Assert.False(G.gameOver);
        Assert.True(G.warning.activeSelf);
        Assert.DoesNotContain(coin, G.monstersOnScreen);
        // Counts saved to check that the ending line changes nothing.
        int n = G.lineNumber, count = G.monstersOnScreen.Count;
        // The tall monster would now pass the bottom line, so the game ends and no line is made.
        G.CreateLine();
        Assert.True(G.gameOver);
        Assert.Equal(n, G.lineNumber);
        Assert.Equal(count, G.monstersOnScreen.Count);
        // Continuing clears the lowest lines, so the next line does not end it again
        Run("click CheatDemo.OnGoldChange 250", "click UI.ContinueWithCoins");
        Assert.DoesNotContain(tall, G.monstersOnScreen);
        // The size-2 monster, now on rows 3 to 4, stays; only the lowest lines are cleared.
        Assert.Contains(keep, G.monstersOnScreen);
        G.CreateLine();
        Assert.False(G.gameOver);
        Assert.Equal(n + 1, G.lineNumber);
    }

    [Fact]
    public void ItemsStayOnTheLinesThePowersIndexBy()
    {
        // A fixed seed makes the 40 lines the same on every run.
        Random.InitState(3);
        Run("click UI.StartGameFromTitle");
        int overs = 0;
        for (int i = 0; i < 40; i++)
        {
            if (G.gameOver)
            {
                overs++;
                G.Continue();
            }
            else G.CreateLine();
            // Every item's cells lie in the lines on screen, one item a cell
            var cells = G.monstersOnScreen.SelectMany(m => Enumerable.Range(0, (int)m.monsterSize)
                .Select(k => (m.columnNumber, line: m.lineNumber - k))).ToList();
            Assert.All(cells, c => Assert.InRange(c.line, G.lineNumber - G.numRows, G.lineNumber - 1));
            // Equal counts mean no two items share a cell.
            Assert.Equal(cells.Count, cells.Distinct().Count());
        }
        // The seed must reach game over at least once so that Continue is exercised too.
        Assert.True(overs > 0);
    }

    [Fact]
    public void MediumStrikesTheLowestLinesAndLargeAll()
    {
        NewGame();
        Run("click CheatDemo.OnGoldChange 1000");
        // mid covers rows 4 to 5 and top is on row 0, so both lie above the two lowest rows, 6 and
        // 7.
        MonsterHealth mid = Put(1, 4, 2, 9), top = Put(0, 0, 4, 9);
        // Bottoms on the two lowest lines: a single one, a tall one, a coin
        Put(0, 7, 0, 9);
        Put(2, 3, 1, 9);
        Put(3, 6, 3);
        Run("click UI.TriggerMediumPower", "click UI.TriggerPower false", "wait 2");
        Assert.Equal(new[] { mid, top }, G.monstersOnScreen);
        // Medium took 1000 - 851 = 149 coins, and its two kills give score 2.
        Assert.Equal(851, Coins);
        Assert.Equal(2, Data.manager.score);
        Run("click UI.TriggerLargePower", "click UI.TriggerPower false", "wait 2");
        // Large strikes every remaining item: two more kills give score 4.
        Assert.Equal(4, Data.manager.score);
        // The emptied grid gets its next line at once
        Assert.Equal(2, G.lineNumber);
        Assert.All(G.monstersOnScreen, m => Assert.Equal(1, m.lineNumber));
    }
}
