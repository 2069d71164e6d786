/// <summary>
/// Butterflies power: its level decides whether butterflies come out after a solve.
/// </summary>
public class ButterflyDetPower
{
    public PowerEquipmentType Equip;

    public int ButterflyLevel
    {
        get { return Equip.UpgradeLevel; }
    }
}
