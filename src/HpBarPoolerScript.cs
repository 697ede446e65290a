/*
 * Subclass of PoolerScript with no members of its own, so it behaves exactly as its base.
 */
using UnityEngine;

public class HpBarPoolerScript : PoolerScript
{
}
