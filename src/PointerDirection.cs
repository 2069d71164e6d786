/// <summary>
/// Pointer directions numbered 0 to 4, with DEFAULT last at 4.
/// </summary>
public enum PointerDirection {
 UP,
 DOWN,
 LEFT,
 RIGHT,
 DEFAULT,
 }
