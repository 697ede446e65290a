using System;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Data for one level. Sorting orders levels by starsRequired, ascending.
/// </summary>
[Serializable]
public class Levels : IComparable<Levels>
{
    internal int levelIndex;
    public Sprite sprite, lockSprite, nameSprite;
    internal Image levelScrollerImage;
    public ObscuredBool unlocked;
    public ObscuredInt starsRequired;
    public LevelInfo levelInfo;

    public int CompareTo(Levels other)
    {
        return starsRequired.CompareTo(other.starsRequired);
    }
}

public class Level : MonoBehaviour
{
    internal static Level manager;
    public Levels[] levels;
    internal Levels selectedLevel;
    internal GameObject levelGameObject;
    internal LevelInfo levelInfo;

    void Awake()
    {
        manager = this;
        Array.Sort(levels);
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].levelIndex = i;
        }
    }

    internal void SetLevelData(int levelIndex)
    {
        // The new level's objects take the place of the last one's, and show only if those did
        // (the title screen hides them).
        bool shown = levelGameObject != null && levelGameObject.activeSelf;
        if (levelGameObject != null) levelGameObject.SetActive(false);
        selectedLevel = levels[levelIndex];
        levelInfo = selectedLevel.levelInfo;
        levelGameObject = levelInfo.gameObject;
        levelGameObject.SetActive(shown);
    }
}

public class LevelInfo : MonoBehaviour
{
    public GameObject weatherEffect;

    internal void SetForTitle(bool forTitle)
    {
        RandomBG.manager.ShowTitleBG(forTitle);
        // The weather shows only in play.
        weatherEffect.SetActive(!forTitle);
    }
}
