/*
 * Runs a fixed array of power effect Animators. StartAnimators turns them on and rewinds them one
 * by one, with an optional delay between each. HeroPowers places individual animators on targets
 * and adds a damage callback to every one. DisableAnimators cancels pending starts and shuts
 * everything down.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

public class HeroPowerHandler : MonoBehaviour
{
    public Animator[] powerAnimators;
    internal void StartAnimators(float delay, int numStart = -1)
    {
        StartCoroutine(StartAnimatorsRoutine(numStart, delay));
    }

    IEnumerator StartAnimatorsRoutine(int numStart, float delay)
    {
        // -1 means start every animator; a larger count than the array length throws.
        if (numStart == -1)
        {
            numStart = powerAnimators.Length;
        }
        for (int i = 0; i < numStart; i++)
        {
            powerAnimators[i].enabled = true;
            powerAnimators[i].Rebind();
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
        }
    }

    internal void SetSmallPowerPositions(Vector3 pos, int index)
    {
        powerAnimators[index].transform.position = pos;
    }

    internal void SetSmallPowerDamageDealers(Action action)
    {
        foreach (Animator item in powerAnimators)
        {
            item.gameObject.GetComponent<HeroPowerDamageDealer>().dealDamage += action;
        }
    }

    /// <summary>
    /// Stops pending starts first. Running animators are rebound to reset their pose, and all are
    /// disabled one fixed step later by the routine below.
    /// </summary>
    internal void DisableAnimators()
    {
        StopAllCoroutines();
        for (int i = 0; i < powerAnimators.Length; i++)
        {
            if (powerAnimators[i].enabled)
            {
                powerAnimators[i].Rebind();
            }
        }
        StartCoroutine(DisableAnimatorsRoutine());
    }

    IEnumerator DisableAnimatorsRoutine()
    {
        yield return new WaitForFixedUpdate();
        for (int i = 0; i < powerAnimators.Length; i++)
        {
            powerAnimators[i].enabled = false;
        }
    }
}
