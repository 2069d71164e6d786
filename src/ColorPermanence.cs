/// <summary>
/// Three color states, with MUTABLE as 0 and therefore the default value.
/// </summary>
public enum ColorPermanence {
   MUTABLE,
   COLORED,
   GRAY
   }
