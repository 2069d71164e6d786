/// <summary>
/// Resource kinds, with PUZZLE as 0 and the default, and UNSPECIFIED last.
/// </summary>
public enum StoryResourceType {
  PUZZLE,
  STORY,
  UNSPECIFIED
}
