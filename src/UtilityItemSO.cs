/// <summary>
/// Item with health gain, cooldown and ammo gains, four zeros by default.
/// </summary>
public class UtilityItemSO : BaseItemSO
{
    public float healthGain;
    public float cooldown;
    public int[] ammoGains = new int[4];
}
