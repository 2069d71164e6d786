/*
 * Read-only view of a magnet's dimensions, color and MagnetBehavior mesh, and of its Transform and
 * GameObject.
 */
using UnityEngine;

public interface MagnetInterface {
   
    float magnetWidth { get; }
    float magnetHeight { get; }
    float magnetDepth { get; }
    Vector3 magnetSize { get; }
    Color magnetColor { get; }
    MagnetBehavior magnetMesh { get; }
    Transform magnetTx { get; }
    GameObject magnetGo { get; }

}
