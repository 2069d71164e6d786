using UnityEngine;

/// <summary>
/// A drawn magnet mesh (ColoredMagnet or ColoredBox): its size, colour, gray state and the scene
/// objects that carry it.
/// </summary>
public abstract class MagnetBehavior : Magnet {

    public abstract float magnetWidth { get; }
    public abstract float magnetHeight { get; }
    public abstract float magnetDepth { get; }
    public abstract Vector3 magnetSize { get; }
    public abstract Color magnetColor { get; }
    /// <summary>
    /// How deep the inner wall sits, as a fraction of the depth; text sits on top of this band.
    /// </summary>
    public abstract float magnetColorRatio { get; }
    public abstract MagnetBehavior magnetMesh { get; }
    public abstract Transform magnetTx { get; }
    public abstract GameObject magnetGo { get; }

    public abstract bool GrayedOut { get; set; }
    /// <summary>
    /// COLORED or GRAY fixes the mesh whatever GrayedOut says; MUTABLE follows GrayedOut.
    /// </summary>
    public abstract ColorPermanence Permanence { get; set; }
}
