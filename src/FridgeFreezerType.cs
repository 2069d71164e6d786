/// <summary>
/// Fridge or freezer kind, with UNKNOWN as 0 and so the default value.
/// </summary>
public enum FridgeFreezerType {
   UNKNOWN,
   FRIDGE,
   FREEZER
  }
