/// <summary>
/// Word rarity levels numbered from COMMON at 0 to UNKNOWN at 3.
/// </summary>
public enum WordRarity {
  COMMON,
  STANDARD,
  RARE,
  UNKNOWN
}
