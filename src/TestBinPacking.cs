using UnityEngine;

/// <summary>
/// This was a bin packing simulation that draws a number of rectangles with random sizes until all available
/// space was gone (at which issue we could put a new regular tile down) using rectangle details to ensure that 
/// things would always fit if this situation returns.
/// </summary>
#pragma warning disable 0414
public partial class TestBinPacking : MonoBehaviour 
{
    public Material mat;
    public Transform Board;
    public int nTestPoints = 40;
    public float minX = 1.0f, maxX = 3.0f;
    public float minY = 1.0f, maxY = 3.0f;
    public float initialScaleCoeff = 0.5f;

    void Start () 
    {
        // RunTestSimulation is defined in another part of this partial class.
        RunTestSimulation();
    }

    void Update () 
    {
    }
}
