using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MonsterHealth : MonoBehaviour
{
    public GridItemType itemType;
    public MonsterSize monsterSize;
    public Transform midPoint;

    internal int health, maxHealth, lineNumber, columnNumber;
    Image hpBar;
    TextMeshProUGUI hpText;

    internal bool IsMonsterWithHP()
    {
        return itemType == GridItemType.MONSTER;
    }

    internal void Place(int line, int column, int hp)
    {
        lineNumber = line;
        columnNumber = column;
        health = maxHealth = hp;
        //Monsters get an hp bar from the pool
        if (IsMonsterWithHP())
        {
            hpBar = UI.manager.hpBarPooler.GetActivePooledObject().GetComponent<Image>();
            hpText = hpBar.GetComponentInChildren<TextMeshProUGUI>();
            ShowHealth();
        }
    }

    internal void Move(Vector3 pos)
    {
        transform.position = pos;
        if (hpBar != null)
        {
            hpBar.transform.position = Camera.main.WorldToScreenPoint(midPoint.position);
        }
    }

    void ShowHealth()
    {
        hpBar.fillAmount = (float)health / maxHealth;
        hpText.text = health.ToString();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        CannonMove ball = collision.gameObject.GetComponent<CannonMove>();
        if (ball != null && IsMonsterWithHP())
        {
            TakeDamage(ball.damage);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!IsMonsterWithHP() && other.GetComponent<CannonMove>() != null)
        {
            Collect();
        }
    }

    void TakeDamage(int damage)
    {
        health -= damage;
        if (health <= 0)
        {
            Die();
        }
        else
        {
            ShowHealth();
        }
    }

    internal void HalfHealthDamage()
    {
        TakeDamage(Mathf.Max(1, maxHealth / 2));
    }

    internal void OneFourthHealthDamage()
    {
        TakeDamage(Mathf.Max(1, maxHealth / 4));
    }

    internal void Die()
    {
        UI.manager.AddScore(1);
        Remove();
    }

    internal void Collect()
    {
        MoveDownMonsters grid = MoveDownMonsters.manager;
        if (itemType == GridItemType.COINS)
        {
            //The coin bounces here while a reward coin flies to the counter
            GameObject coin = grid.coinAnimationPooler.GetActivePooledObject();
            coin.transform.position = transform.position;
            coin.GetComponent<CoinAnimation>().ShowCoinBounce(midPoint.position);
            grid.coinRewardPooler.GetActivePooledObject().GetComponent<CoinRewardAnimation>().Fly(grid.coinValue, transform.position);
        }
        else if (itemType == GridItemType.CANNON)
        {
            GameObject drop = grid.cannonDropPooler.GetActivePooledObject();
            drop.transform.position = transform.position;
            drop.GetComponent<CannonDrop>().Drop();
        }
        Remove();
    }

    void Remove()
    {
        MoveDownMonsters.manager.monstersOnScreen.Remove(this);
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        //The hp bar goes back to its pool with the monster
        if (hpBar != null)
        {
            hpBar.gameObject.SetActive(false);
            hpBar = null;
        }
    }
}
