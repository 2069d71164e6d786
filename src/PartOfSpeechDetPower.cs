/// <summary>
/// Part-of-speech power: each level labels one more phrase word, from the first.
/// </summary>
public class PartOfSpeechDetPower
{
    public PowerEquipmentType Equip;

    public int WordsToShow
    {
        get { return Equip.UpgradeLevel; }
    }
}
