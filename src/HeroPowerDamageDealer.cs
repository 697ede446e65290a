/*
 * Invokes the dealDamage delegate, or disables this object's Animator, when its public methods are
 * called.
 */
using System;

using UnityEngine;

public class HeroPowerDamageDealer : MonoBehaviour
{
    internal Action dealDamage;

    public void DealDamage()
    {
        dealDamage();
    }

    public void DisableSelf()
    {
        GetComponent<Animator>().enabled = false;
    }
}
