/// <summary>
/// Horizontal placement options numbered in order, with LEFT_SCREEN_OFFSET last at 10.
/// </summary>
public enum MessageHorizontal {
   LEFT_FRIDGE,
   LEFT_SCREEN,
   LEFT_FREEZER,
   MID_FREEZER,
   MID_SCREEN,
   MID_FRIDGE,
   RIGHT_FRIDGE,
   RIGHT_OFFSET,
   RIGHT,
   CUSTOM,
   LEFT_SCREEN_OFFSET
   }
