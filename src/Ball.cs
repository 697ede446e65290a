/*
 * Holds the list of selectable balls. It applies the chosen ball's sprite and trail colour to
 * every pooled cannonball and to the hero's target sprite. Balls compare by starsRequired, so
 * sorting orders them by unlock cost.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class Balls : IComparable<Balls>
{
    public Sprite nameSprite;
    internal string ballID;
    internal Image ballScrollerImage;
    internal int ballIndex;
    public ObscuredInt starsRequired;
    public ObscuredBool unlocked = false;
    public Sprite sprite;
    public Sprite lockSprite;
    public Color trailColor;

    public int CompareTo(Balls other)
    {
        return starsRequired.CompareTo(other.starsRequired);
    }
}

public class Ball : MonoBehaviour
{
    internal static Ball manager;
    public Balls[] balls;
    internal Balls selectedBall;
    internal GameObject ballGameObject;
    void Awake()
    {
        
        manager = this;
        // Each ball gets its array position and an ID built from its sprite name. For example, a
        // sprite named red gives "ball_red", so two balls that share a sprite share an ID.
        for(int i=0; i<balls.Length; ++i)
        {
            balls[i].ballIndex = i;
            balls[i].ballID = "ball_" + balls[i].sprite.name;
        }
    }

    internal void SetBallData(int ballIndex)
    {
        // The first call always applies, because selectedBall starts null. Choosing the same ball
        // again skips the work.
        if(selectedBall == null || selectedBall != balls[ballIndex])
        {
            selectedBall = balls[ballIndex];
            foreach(GameObject go in Hero.manager.cannonPooler.pooledObjects)
            {
                go.GetComponent<SpriteRenderer>().sprite = selectedBall.sprite;
                go.GetComponent<CannonMove>().color = selectedBall.trailColor;
            }
            Hero.manager.target.sprite = selectedBall.sprite;
        }
    }
}
