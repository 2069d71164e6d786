using UnityEngine;

/// <summary>
/// Tuning shared by the puzzle's magnets: how long a finger must hold a magnet for its outline to
/// fill and the choice to be made.
/// </summary>
public class MagnetPuzzleController : MonoBehaviour
{
    public float TimeToOutline = 2.0f / 3.0f;   // seconds of holding before a held magnet is picked
}
