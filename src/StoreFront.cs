/// <summary>
/// Store fronts numbered 0 to 3, with NONE last.
/// </summary>
public enum StoreFront {
  CLUES,
  POWERS,
  BANK,
  NONE
}
