using System;
using UnityEngine;

/// <summary>
/// This is a test sandbox to be able to test the corner control structure and
/// all of its different configurations given a base rectangle to operate on.
/// We could setup a rectangle that we want to test a corner table for and watch
/// it render on-screen for verification.
/// </summary>
[Serializable]
public class RRTest
{
    public Vector2 Center;
    public Vector2 Extents;
    public Color Col;
    public RoundedRectangle RR;

    public RRTest(Vector2 cent, Vector2 e, Color c)
    {
        Center = cent;
        Extents = e;
        Col = c;
        RR = null;
    }
}

/// <summary>
/// A sandbox to test various roundedrect operations.  This allows for easy
/// inspector modification of a rounded rectangle for verifying attributes
/// of rounded rectangles, like instantiation and modification.
/// </summary>
public class TestRoundedRects : MonoBehaviour
{
    public RoundedRectangleGroup RRG;
    public RRTest[] Rects =
    new RRTest[] { new RRTest(new Vector2(600, 200), new Vector2(50, 150), Color.grey) };

	void Start () 
    {
	    
	}
	
	void Update () 
    {
        foreach (RRTest rr in Rects) { UpdateRounded(rr); }
	}

    void UpdateRounded(RRTest rr)
    {
        if (rr.RR == null)
        {
            // A rectangle is created the first time it is seen, with depth -0.01, and compared
            // only from the next frame on.
            rr.RR = RRG.MakeRect(rr.Center, rr.Extents, rr.Col, -0.01f);
            return;
        }

        // Values are written back only when an inspector field differs, so an unchanged rectangle
        // is not modified every frame.
        if (rr.Center != rr.RR.CenterPx || rr.Extents != rr.RR.ExtentsPx || rr.Col != rr.RR.C)
        {
            rr.RR.CenterPx = rr.Center;
            rr.RR.ExtentsPx = rr.Extents;
            rr.RR.C = rr.Col;
        }
    }
}
