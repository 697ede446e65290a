/*
 * Runs the selected hero's small, medium and large powers against the monsters on screen. Each
 * trigger disables input, gathers targets from MoveDownMonsters into monstersToBeDestroyed and
 * starts its HeroPowerHandler's animators. The small power damages one listed target per
 * DestroyMonster callback from its animators; the medium and large powers damage targets in timed
 * waves inside coroutines. WaitForPowerEnd then waits until no powers are active, updates the
 * warning, makes a new line if the screen is empty and re-enables input. Static counters make each
 * power's cost double once per recorded use.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Linq;

[System.Serializable]
public class HeroPowers : MonoBehaviour
{

    public GameObject smallPowerGO;
    public GameObject mediumPowerGO;
    public GameObject largePowerGO;

    /// <summary>
    /// Number of hits the small power aims for; hit i is placed on animator i of the small handler.
    /// </summary>
    public int numSmallPowerTargets;
    public int numMediumPowerTargetLines;
    public float smallPowerDelay;
    public float mediumPowerDelay;
    public float largePowerDelay;
    public float mediumPowerStartDamageDelay;
    public float largePowerStartDamageDelay;

    /// <summary>
    /// Hits actually scheduled for the small power; it can be lower than numSmallPowerTargets when
    /// there are too few monster cells.
    /// </summary>
    private int numSmallPowerTargetsAvailable;
    private int monstersDestroyed;
    /// <summary>
    /// For the small power, a multi-cell monster can appear once per remaining cell, so it can take
    /// several partial hits.
    /// </summary>
    private List<MonsterHealth> monstersToBeDestroyed;
    HeroPowerHandler smallPowerHandler;
    HeroPowerHandler mediumPowerHandler;
    HeroPowerHandler largePowerHandler;
    //Power costs
    static ObscuredInt baseCostSmallPower = 75;
    static ObscuredInt baseCostMediumPower = 150;
    static ObscuredInt baseCostLargePower = 250;
    /// <summary>
    /// Indexed 0 small, 1 medium, 2 large; static, so the counts are shared by every hero's powers.
    /// </summary>
    internal static int[] powerUseCount = new int[3];
    internal static bool[] isPowerUsedByAd = new bool[3];

    private void Awake()
    {
        monstersToBeDestroyed = new List<MonsterHealth>();
    }

    /// <summary>
    /// Reads Hero.manager.selectedHero, so SetHeroData must already have run. The powers of heroes
    /// that are not selected deactivate themselves after their handlers are set up.
    /// </summary>
    private void Start()
    {
        smallPowerHandler = smallPowerGO.GetComponent<HeroPowerHandler>();
        smallPowerHandler.SetSmallPowerDamageDealers(DestroyMonster);
        mediumPowerHandler = mediumPowerGO.GetComponent<HeroPowerHandler>();
        largePowerHandler = largePowerGO.GetComponent<HeroPowerHandler>();
        if (Hero.manager.selectedHero.heroPowers != this)
        {
            gameObject.SetActive(false);
        }
    }

    internal static void ResetPowerUseCount()
    {
        for (int i = 0; i < 3; i++)
        {
            powerUseCount[i] = 0;
            isPowerUsedByAd[i] = false;
        }
    }

    /// <summary>
    /// Doubles the base cost once per use. A medium power used twice costs 150 × 2 × 2 = 600. An
    /// unknown type returns 0.
    /// </summary>
    internal static int PowerCost(int powerType)
    {
        int baseCost = 0;
        int useCount = 0;
        switch (powerType)
        {
            case 0:
                baseCost = baseCostSmallPower;
                useCount = powerUseCount[0];
                break;
            case 1:
                baseCost = baseCostMediumPower;
                useCount = powerUseCount[1];
                break;
            case 2:
                baseCost = baseCostLargePower;
                useCount = powerUseCount[2];
                break;
        }
        int cost = baseCost;
        for (int i = useCount; i > 0; i--)
        {
            cost *= 2;
        }
        return cost;
    }

    internal void TriggerSmallPower()
    {
        EnableInput(false);
        monstersToBeDestroyed.Clear();
        //Get single cell monsters from screen, to be destroyed
        foreach (var monster in MoveDownMonsters.manager.monstersOnScreen)
        {
            if (monster.monsterSize == MonsterSize.size1)
            {
                monstersToBeDestroyed.Add(monster);
            }
        }
        numSmallPowerTargetsAvailable = monstersToBeDestroyed.Count;
        //If there are more single cell monsters than the power needs, then randomly select few among them
        while (numSmallPowerTargetsAvailable > numSmallPowerTargets)
        {
            // Random.Range with ints excludes the upper bound, so a random current entry is
            // removed while the count shrinks. With 7 single-cell monsters and 4 needed, 3 are
            // removed.
            monstersToBeDestroyed.RemoveAt(Random.Range(0, numSmallPowerTargetsAvailable--));
        }
        //If single cell monsters do not satisfy the power's needs, then get cells from higher tier monsters
        for (int i = 0; numSmallPowerTargetsAvailable < numSmallPowerTargets && i < MoveDownMonsters.manager.monstersOnScreen.Count; i++)
        {
            var monster = MoveDownMonsters.manager.monstersOnScreen[i];
            if (monster.monsterSize > MonsterSize.size1)
            {
                // Adds one entry per cell still alive: ceil(health / (maxHealth / size value)). A
                // size value of 4, maxHealth 20 and health 11 gives cells of 5 and ceil(2.2) = 3
                // entries, stopping once enough targets exist.
                for (int j = 0; numSmallPowerTargetsAvailable < numSmallPowerTargets && j < Mathf.Ceil(monster.health / ((float)monster.maxHealth / (int)monster.monsterSize)); j++)
                {
                    monstersToBeDestroyed.Add(monster);
                    numSmallPowerTargetsAvailable++;
                }
            }
        }
        //Set positions to small power animators
        for (int i = 0; i < numSmallPowerTargetsAvailable; i++)
        {
            // Moves each animator onto its target's midPoint before the animators start.
            smallPowerHandler.SetSmallPowerPositions(monstersToBeDestroyed[i].midPoint.position, i);
        }
        monstersDestroyed = 0;
        smallPowerHandler.StartAnimators(smallPowerDelay, numSmallPowerTargetsAvailable);
    }

    internal void TriggerMediumPower()
    {
        EnableInput(false);
        monstersToBeDestroyed.Clear();
        //Get all monsters on screen to be destroyed
        foreach (var monster in MoveDownMonsters.manager.monstersOnScreen)
        {
            for (int i = 0; i < numMediumPowerTargetLines; i++)
            {
                // Tests the monster against each of numMediumPowerTargetLines consecutive line
                // indices, after offsetting its lineNumber by its size value; the same monster can
                // match more than once.
                if (monster.lineNumber - (int)monster.monsterSize == MoveDownMonsters.manager.lineNumber - MoveDownMonsters.manager.numRows + i - 1)
                {
                    monstersToBeDestroyed.Add(monster);
                }
            }
        }
        //Reduce the duplicates (multirow monster cases)
        monstersToBeDestroyed = monstersToBeDestroyed.Distinct().ToList();
        //Start power animators
        mediumPowerHandler.StartAnimators(mediumPowerDelay);
        //Start damaging monsters
        StartCoroutine(DestroyMonsterLine(mediumPowerDelay));
    }

    internal void TriggerLargePower()
    {
        EnableInput(false);
        monstersToBeDestroyed.Clear();
        monstersToBeDestroyed.AddRange(MoveDownMonsters.manager.monstersOnScreen);
        //Start power animators
        largePowerHandler.StartAnimators(largePowerDelay);
        //Start damaging monsters
        StartCoroutine(DestroyMonsterAll(largePowerDelay));
    }

    /// <summary>
    /// Takes the next entry in list order on each animator callback. Monsters with HP are killed or
    /// partly damaged according to their size, and other entries are collected. After the final
    /// scheduled hit, the end wait starts.
    /// </summary>
    internal void DestroyMonster()
    {
        MonsterHealth monster = monstersToBeDestroyed[monstersDestroyed++];
        if (monster.IsMonsterWithHP())
        {
            if (monster.monsterSize == MonsterSize.size1)
            {
                //Single cell monsters die
                monster.Die();
            }
            else if (monster.monsterSize == MonsterSize.size2)
            {
                //Double cell monsters lose half of their health
                monster.HalfHealthDamage();
            }
            else if (monster.monsterSize == MonsterSize.size4)
            {
                //Quadruple cell monsters lose one fourth of their health
                monster.OneFourthHealthDamage();
            }
        }
        else
        {
            //Coins are just collected
            monster.Collect();
        }
        //If all monsters are destroyed, power ends
        if (monstersDestroyed == numSmallPowerTargetsAvailable)
        {
            StartCoroutine(WaitForPowerEnd());
        }
    }

    /// <summary>
    /// Groups targets by columnNumber, which must be below numColumns. After the start delay it
    /// handles one column at a time and waits delay after each column, empty ones included.
    /// </summary>
    internal IEnumerator DestroyMonsterLine(float delay)
    {
        //Monsters destroyed in order in a row, rows left to right, and lines top to bottom
        List<List<MonsterHealth>> destroyOrder = new List<List<MonsterHealth>>();
        for (int i = 0; i < MoveDownMonsters.manager.numColumns; i++)
        {
            destroyOrder.Add(new List<MonsterHealth>());
        }
        foreach (MonsterHealth monster in monstersToBeDestroyed)
        {
            destroyOrder[monster.columnNumber].Add(monster);
        }
        yield return new WaitForSeconds(mediumPowerStartDamageDelay);
        foreach (List<MonsterHealth> list in destroyOrder)
        {
            if (list.Count > 0)
            {
                foreach (MonsterHealth monster in list)
                {
                    if (monster.IsMonsterWithHP())
                    {
                        monster.Die();
                    }
                    else
                    {
                        monster.Collect();
                    }
                }
            }
            yield return new WaitForSeconds(delay);
        }
        StartCoroutine(WaitForPowerEnd());
    }

    internal IEnumerator DestroyMonsterAll(float delay)
    {
        //Monsters destroyed in order in a line, lines top to bottom
        List<List<MonsterHealth>> destroyOrder = new List<List<MonsterHealth>>();
        for (int i = 0; i < MoveDownMonsters.manager.numRows; i++)
        {
            destroyOrder.Add(new List<MonsterHealth>());
        }
        foreach (MonsterHealth monster in monstersToBeDestroyed)
        {
            destroyOrder[MoveDownMonsters.manager.numRows - 1 - (MoveDownMonsters.manager.lineNumber - 1 - monster.lineNumber)].Add(monster);
        }
        yield return new WaitForSeconds(largePowerStartDamageDelay);
        foreach (List<MonsterHealth> list in destroyOrder)
        {
            if (list.Count > 0)
            {
                foreach (MonsterHealth monster in list)
                {
                    if (monster.IsMonsterWithHP())
                    {
                        monster.Die();
                    }
                    else
                    {
                        monster.Collect();
                    }
                }
            }
            yield return new WaitForSeconds(delay);
        }
        StartCoroutine(WaitForPowerEnd());
    }

    /// <summary>
    /// Polls every frame until numPowersActive reaches zero.
    /// </summary>
    private IEnumerator WaitForPowerEnd()
    {
        while (MoveDownMonsters.manager.numPowersActive > 0)
        {
            yield return null;
        }
        if (!MoveDownMonsters.manager.IsWarningNeeded())
        {
            MoveDownMonsters.manager.StopWarning();
        }
        // A cleared screen ends the turn: shooting is blocked and a new line is created.
        if (MoveDownMonsters.manager.monstersOnScreen.Count == 0)
        {
            Hero.manager.canShoot = false;
            MoveDownMonsters.manager.CreateLine();
        }
        EnableInput(true);
    }

    private void EnableInput(bool enable)
    {
        UI.manager.EnableInput(enable);
    }

    /// <summary>
    /// Also cancels a pending WaitForPowerEnd, then has every handler reset and disable its
    /// animators.
    /// </summary>
    internal void StopPowers()
    {
        StopAllCoroutines();
        smallPowerHandler.DisableAnimators();
        mediumPowerHandler.DisableAnimators();
        largePowerHandler.DisableAnimators();
    }
}
