using System;

/// <summary>
/// The player id that play events and saves carry: 32 lower-case hex digits, made once per
/// player.
/// </summary>
public static class PlayerAnalytics
{
    /// <summary>
    /// A new random id.
    /// </summary>
    public static string BuildPlayerId()
    {
        return Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// True for an id of the form BuildPlayerId makes.
    /// </summary>
    public static bool isValidPlayerId(string plid)
    {
        if (plid == null || plid.Length != 32)
        {
            return false;
        }
        foreach (char c in plid)
        {
            if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f')))
            {
                return false;
            }
        }
        return true;
    }
}
