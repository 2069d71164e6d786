/// <summary>
/// Store screen states numbered 0 to 12, ending with NONE.
/// </summary>
public enum StoreScreen {
   CLUES,
   POWERS,
   BANK,
   PURCHASE,
   UPGRADE,
   EQUIP,
   UPGRADE_EQUIP,
   UNEQUIP,
   UPGRADE_UNEQUIP,
   BACK_ALONE,
   BLANK,
   SHOP_IMAGE,
   NONE
   }
