/// <summary>
/// Hint sources numbered from 0 upward, with PROMPT and NONE at the end.
/// </summary>
public enum HintType {
  PHRASE_WEB_SEARCH,
  WORD_WEB_SEARCH,
  WORD_IMAGE_SEARCH,
  WORD_WIKI_SEARCH,
  WORD_TWITTER_SEARCH,
  WORD_COMMON_HINT,
  WORD_NEWS_HINT,
  WORD_HACKER_HINT,
  WORD_MOUSE_HOUSE_HINT,
  PROMPT,
  NONE
};
