/// <summary>
/// Power kinds numbered from 0 upward, with NONE last at 6.
/// </summary>
public enum PowerType {
  HEART_PURCHASE,
  PART_OF_SPEECH,
  EXTRA_CLUE_POWER,
  BUTTERFLIES,
  SHOOTING_STARS,
  CONFETTI,
  NONE
}
