/// <summary>
/// Three difficulty levels numbered 0 to 2, with GUMSHOE as the default.
/// </summary>
public enum GameDifficulty {
   GUMSHOE,
   SLEUTH,
   DETECTIVE
   }
