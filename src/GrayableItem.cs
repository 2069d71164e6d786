/// <summary>
/// Single read-write gray-out flag that other item interfaces here also inherit.
/// </summary>
public interface GrayableItem {
   bool GrayedOut { get; set; }
}
