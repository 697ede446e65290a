using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Makes the lines of monsters and pick-ups and moves them down. An item's top row is
/// lineNumber - 1 - item.lineNumber, row 0 being the newest line at the top.
/// </summary>
public class MoveDownMonsters : MonoBehaviour
{
    internal static MoveDownMonsters manager;

    public int numColumns = 7, numRows = 8;
    public Transform gridOrigin;
    public Transform cannonDropPoint;
    //0: size1, 1: size2, 2: size4
    public PoolerScript[] monsterPoolers;
    public PoolerScript coinPooler, cannonPickUpPooler, coinAnimationPooler, coinRewardPooler, cannonDropPooler;
    public GameObject warning;
    public int coinValue = 1;
    public int continueClearLines = 3;

    internal int lineNumber;
    internal List<MonsterHealth> monstersOnScreen = new List<MonsterHealth>();
    internal ObscuredInt coinMultiplier = 1;
    internal bool gameOver;
    internal int numPowersActive;

    private void Awake()
    {
        manager = this;
    }

    internal void StartGame()
    {
        Data.manager.score = 0;
        UI.manager.scoreText.text = UI.manager.gameOverScreenScoreText.text = "0";
        //Hero back to one ball with base damage
        Hero hero = Hero.manager;
        hero.cannonAmount = hero.totalCannons = hero.baseDamage = 1;
        hero.extraDamageCannonsNum = 0;
        hero.cannonsToBeAdded = 0;
        hero.lowerDamageGO.SetActive(false);
        hero.higherDamageText.text = hero.higherDamageBallsText.text = hero.damageBarNumBallsText.text = "1";
        hero.damageBarCurDamageText.text = "X1";
        hero.damageBarSliderImage.fillAmount = 1f / (int)hero.maxCannons;
        UI.manager.cannonsText.text = "1";
        HeroPowers.ResetPowerUseCount();
        ContinueCoinsCalculator.manager.ResetCount();
        RandomBG.manager.SetBG();
        UI.manager.ShowCG(UI.manager.inGameCG, true);
        BackButton.manager.gameState = GameState.IN_GAME;
        gameOver = false;
        hero.gameStarted = true;
        UI.manager.StartPowerIconAnimRoutine();
        Ads.manager.ShowInterstitialAd();
        CreateLine();
    }

    internal void CreateLine()
    {
        Hero.manager.AddCannons(Hero.manager.cannonsToBeAdded);
        Hero.manager.cannonsToBeAdded = 0;
        //A monster on the bottom row would pass it
        if (IsWarningNeeded())
        {
            UI.manager.ShowGameOverPopup();
            return;
        }
        //Pick-ups on the bottom row just leave
        ClearFromRow(numRows - 1);

        //One cannon pick-up, monsters in random columns, sometimes a coin in a free one
        int cannonColumn = Random.Range(0, numColumns);
        Spawn(cannonPickUpPooler, cannonColumn, 0);
        List<int> free = new List<int>();
        for (int c = 0; c < numColumns; c++)
        {
            if (c == cannonColumn)
            {
                continue;
            }
            if (Random.Range(0, 2) == 0)
            {
                free.Add(c);
                continue;
            }
            //A monster takes one column and as many lines as its size, down from the new line;
            //a tall one shrinks until the lines below it are free
            int k = Random.Range(0, 3);
            while (!IsFree(c, 1 << k))
            {
                k--;
            }
            Spawn(monsterPoolers[k], c, (lineNumber + 1) * (1 << k));
        }
        if (free.Count > 0 && Random.Range(0, 4) == 0)
        {
            Spawn(coinPooler, free[Random.Range(0, free.Count)], 0);
        }
        lineNumber++;

        //Every item moves to the row of its line
        foreach (MonsterHealth m in monstersOnScreen)
        {
            m.Move(gridOrigin.position + new Vector3(m.columnNumber, m.lineNumber - lineNumber + 1 - ((int)m.monsterSize - 1) / 2f, 0));
        }
        if (IsWarningNeeded())
        {
            warning.SetActive(true);
        }
        Hero.manager.canShoot = true;
        UI.manager.EnablePowers(true);
    }

    bool IsFree(int column, int size)
    {
        return !monstersOnScreen.Exists(m => m.columnNumber == column && m.lineNumber > lineNumber - size);
    }

    //The lowest row an item reaches
    int BottomRow(MonsterHealth m)
    {
        return lineNumber - 2 - m.lineNumber + (int)m.monsterSize;
    }

    void Spawn(PoolerScript pooler, int column, int health)
    {
        MonsterHealth m = pooler.GetActivePooledObject().GetComponent<MonsterHealth>();
        m.Place(lineNumber, column, health);
        monstersOnScreen.Add(m);
    }

    /// <summary>
    /// Items from this row down go back to their pools, without score.
    /// </summary>
    void ClearFromRow(int row)
    {
        for (int i = monstersOnScreen.Count - 1; i >= 0; i--)
        {
            if (BottomRow(monstersOnScreen[i]) >= row)
            {
                monstersOnScreen[i].gameObject.SetActive(false);
                monstersOnScreen.RemoveAt(i);
            }
        }
    }

    internal bool IsWarningNeeded()
    {
        foreach (MonsterHealth m in monstersOnScreen)
        {
            if (m.IsMonsterWithHP() && BottomRow(m) >= numRows - 1)
            {
                return true;
            }
        }
        return false;
    }

    internal void StopWarning()
    {
        warning.SetActive(false);
    }

    internal void ClearStage()
    {
        foreach (PoolerScript pooler in monsterPoolers)
        {
            DisableAll(pooler);
        }
        DisableAll(coinPooler);
        DisableAll(cannonPickUpPooler);
        DisableAll(UI.manager.hpBarPooler);
        DisableAll(Hero.manager.cannonPooler);
        //The shot in flight ends with its balls
        Hero.manager.StopAllCoroutines();
        Hero.manager.cantMove = Hero.manager.newPosSet = Hero.manager.newPosMarker.enabled = false;
        DisableAll(coinAnimationPooler);
        DisableAll(coinRewardPooler);
        foreach (Transform item in cannonDropPooler.transform)
        {
            if (item.gameObject.activeSelf)
            {
                item.GetComponent<CannonDrop>().Disable();
            }
        }
        monstersOnScreen.Clear();
        Hero.manager.selectedHero.heroPowers.StopPowers();
        StopWarning();
        UI.manager.StopPowerIconAnimRoutine();
        Time.timeScale = 1;
        UI.manager.gameOverPopup.SetActive(false);
        lineNumber = 0;
        Hero.manager.gameStarted = Hero.manager.canShoot = false;
    }

    void DisableAll(PoolerScript pooler)
    {
        foreach (Transform item in pooler.transform)
        {
            item.gameObject.SetActive(false);
        }
    }

    internal void Continue()
    {
        //The lowest lines make room to play on
        ClearFromRow(numRows - continueClearLines);
        UI.manager.gameOverPopup.SetActive(false);
        gameOver = false;
        Hero.manager.gameStarted = Hero.manager.canShoot = true;
        BackButton.manager.gameState = GameState.IN_GAME;
        UI.manager.EnablePowers(true);
    }

    internal void TurnOnWeatherEffect()
    {
        Level.manager.levelInfo.weatherEffect.SetActive(true);
    }

    internal void TurnOffWeatherEffect()
    {
        Level.manager.levelInfo.weatherEffect.SetActive(false);
    }
}
