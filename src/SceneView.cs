/// <summary>
/// Scene views numbered 0 to 3, with NONE last.
/// </summary>
public enum SceneView {
  GAMEPLAY,
  VICTORY_DEFEAT,
  STORY,
  NONE
}
