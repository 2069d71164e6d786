/// <summary>
/// Extra clue power: levels 1 and 3 each add one clue power at the start of a puzzle, level 2 adds
/// one for every solved word.
/// </summary>
public class ExtraClueDetPower
{
    public PowerEquipmentType Equip;

    public int StartingExtra
    {
        get {
            int level = Equip.UpgradeLevel;
            return (level >= 1 ? 1 : 0) + (level >= 3 ? 1 : 0);
        }
    }

    public int SolveExtra
    {
        get { return Equip.UpgradeLevel >= 2 ? 1 : 0; }
    }
}
