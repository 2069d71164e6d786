/// <summary>
/// Shooting stars power: each level fires one more star over a solved word.
/// </summary>
public class ShootingStarsDetPower
{
    public PowerEquipmentType Equip;

    public int UpgradeLevel
    {
        get { return Equip.UpgradeLevel; }
    }

    public int StarsToFire
    {
        get { return Equip.UpgradeLevel; }
    }
}
