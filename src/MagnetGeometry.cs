using UnityEngine;

/// <summary>
/// The size of a magnet, which MagnetController reports to callers. The drawn magnet itself
/// provides it, or an item that wraps the magnet and takes its place.
/// </summary>
public interface MagnetGeometry {
    float magnetWidth { get; }
    float magnetHeight { get; }
    float magnetDepth { get; }
    Vector3 magnetSize { get; }
}
