/*
 * Gives the coin cost to continue, doubling for each count.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ContinueCoinsCalculator : MonoBehaviour
{
    internal static ContinueCoinsCalculator manager;

    public ObscuredInt baseCoinValue = 250;
    internal ObscuredInt count = 0;

    internal ObscuredInt GetCoinValue()
    {
        // With a base of 250, counts 0, 1 and 2 give 250, 500 and 1000.
        return baseCoinValue * (int)Mathf.Pow(2, count);
    }

    internal void ResetCount()
    {
        count = 0;
    }
    private void Awake()
	{
		manager = this;
	}
}
