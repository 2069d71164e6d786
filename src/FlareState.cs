/// <summary>
/// Four flare states, with INACTIVE as 0 and so the default value.
/// </summary>
public enum FlareState {
INACTIVE,
FLARE_IN,
FLARE_OUT,
FULL
}
