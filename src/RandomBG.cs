/*
 * Switches between randomly chosen gameplay backgrounds and a separate title background, with a
 * static reference so other code can call it.
 */
using UnityEngine;

public class RandomBG : MonoBehaviour
{
    internal static RandomBG manager;
    public GameObject titleBG;
    public GameObject[] gameBGs;
    int index;

    private void Awake()
    {
        manager = this;
        index = gameBGs.Length - 1;
    }

    internal void SetBG()
    {
        ShowTitleBG(false);
        int newIndex;
        // Redraws until the pick differs from the shown background, so each call changes the
        // background.
        while (true)
        {
            newIndex = Random.Range(0, gameBGs.Length);
            if (newIndex != index)
                break;
        }
        gameBGs[index].SetActive(false);
        index = newIndex;
        gameBGs[index].SetActive(true);
    }

    internal void ShowTitleBG(bool show)
    {
        titleBG.SetActive(show);
    }
}
