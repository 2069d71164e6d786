/// <summary>
/// Confetti power: one kind of confetti always flies, and each level adds another.
/// </summary>
public class ConfettiDetPower
{
    public PowerEquipmentType Equip;

    public int ConfettiTypeCount
    {
        get { return Equip.UpgradeLevel + 1; }
    }
}
