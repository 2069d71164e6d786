using UnityEngine;

/// <summary>
/// The X drawn on a freezer magnet after a wrong guess; it grows in as the check does.
/// </summary>
public class DrawnX : Checkmark
{
}
