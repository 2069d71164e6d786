/// <summary>
/// Vertical placement options numbered 0 to 8, with CUSTOM last at 8.
/// </summary>
public enum MessageVertical {
    TOP_HEARTS,
    TOP_SCREEN,
    TOP_ICON,
    MID_SCREEN,
    MID_HINT_AREA,
    BOT_PHRASE,
    BOT_PROMPT,
    BOT_SCREEN,
    CUSTOM
    }
