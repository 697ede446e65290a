using UnityEngine;

public class GridPowerUps : MonoBehaviour
{
    internal static GridPowerUps manager;
    public PoolerScript earthBombEffectPooler;

    private void Awake()
    {
        manager = this;
    }
}
