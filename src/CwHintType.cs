/// <summary>
/// Hint categories numbered from BOOK at 0 to UNKNOWN at 5.
/// </summary>
public enum CwHintType {
   BOOK,
   SONG,
   MOVIE,
   QUOTATION,
   SAYING,
   UNKNOWN,
   }
