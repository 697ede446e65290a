using System;
using System.Collections;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Sits on the gift box. A gift is available once waitMinutes have passed since the last one.
/// </summary>
public class GiftTimer : MonoBehaviour
{
    internal static GiftTimer manager;
    internal bool giftAvailable;

    public int waitMinutes = 360;
    public float rewardShowTime = 2;

    private DateTime nextGiftTime;

    void Awake()
    {
        manager = this;
        // The last gift time is saved as ticks. With none saved, a gift is available at once.
        string lastGiftTime = ObscuredPrefs.GetString("lastGiftTime", "");
        nextGiftTime = lastGiftTime == "" ? DateTime.MinValue : new DateTime(long.Parse(lastGiftTime)).AddMinutes(waitMinutes);
    }

    void Start()
    {
        Update();
    }

    void Update()
    {
        TimeSpan left = nextGiftTime - DateTime.UtcNow;
        giftAvailable = left <= TimeSpan.Zero;
        UI.manager.giftTimerText.text = giftAvailable ? "" : string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
    }

    /// <summary>
    /// Called by the box's "explode" animation event: gives the reward, starts the wait again and
    /// goes back to the title after rewardShowTime.
    /// </summary>
    public void GiftOpened()
    {
        UI.manager.GiftReward();
        DateTime now = DateTime.UtcNow;
        ObscuredPrefs.SetString("lastGiftTime", now.Ticks.ToString());
        nextGiftTime = now.AddMinutes(waitMinutes);
        giftAvailable = false;
        StartCoroutine(BackToTitle());
    }

    IEnumerator BackToTitle()
    {
        yield return new WaitForSeconds(rewardShowTime);
        UI.manager.ShowGiftCG(false);
    }
}
