/// <summary>
/// Two store icon kinds, with equipment at 0 and purchase at 1.
/// </summary>
public enum StoreIconType {
  EQUIPMENT_ICON,
  PURCHASE_ICON
}
