using UnityEngine;

[CreateAssetMenu(fileName = "NewUtilityItem", menuName = "Game Content/Utility Item", order = 2)]
public class UtilityItemSO : BaseItemSO
{
    public float healthGain;
    public float cooldown;
    //one per weapon type, by its index
    public int[] ammoGains = new int[4];
}
