/*
 * Holds one rounded rectangle's screen-pixel center and extents, its color and camera-distance
 * offset, and caches the 16 world-space vertices its group last built for it. Each property setter
 * marks both the rectangle and its group as modified, so the group's next update recomputes these
 * vertices; otherwise the cached Positions are copied back. Instances come only from the Make
 * factories, which bind the group first.
 */
using UnityEngine;

public class RoundedRectangle
{
    public UnityEngine.Vector3[] Positions = new UnityEngine.Vector3[16]; //get saved

    private Vector2 mCenterPx; //where the center should be
    private Vector2 mExtentsPx; //how big the rectangle is

    private Color mC; //rectangle color
    private float mCamDistAdd;

    private bool mModified;

    public RoundedRectangleGroup Parent;

    public Vector2 CenterPx //where the center should be
    {
        get {  return mCenterPx; }
        set { mCenterPx = value; mModified = true; Parent.Modified = true; }
    }
    public Vector2 ExtentsPx  //how big the rectangle is
    {
        get { return mExtentsPx; }
        set { mExtentsPx = value; mModified = true; Parent.Modified = true;  }
    }
    public Color C //rectangle color
    {
        get { return mC; }
        set { mC = value; mModified = true; Parent.Modified = true; }
    }
    public float CamDistAdd
    {
        get { return mCamDistAdd; }
        set { mCamDistAdd = value; mModified = true; Parent.Modified = true; }
    }
    public bool Modified { get { return mModified; } set { mModified = value;  } }

    private RoundedRectangle()
    {
        //all starts at zero
        mCamDistAdd = 0;

        // Starting as modified makes the group compute Positions on its first build instead of
        // copying the unfilled zero array.
        mModified = true;
    }

    public static RoundedRectangle Make(RoundedRectangleGroup p)
    {
        RoundedRectangle ret = new RoundedRectangle();
        ret.Parent = p;
        p.Modified = true;
        return ret;
    }
    public static RoundedRectangle Make(RoundedRectangleGroup p,
        Vector2 centerPx, Vector2 extentPx, Color color, float camAddWorld)
    {
        RoundedRectangle ret = new RoundedRectangle();
        // Parent must be set before the property setters run, because each setter writes
        // Parent.Modified.
        ret.Parent = p;

        ret.CenterPx = centerPx;
        ret.ExtentsPx = extentPx;
        ret.C = color;

        ret.CamDistAdd = camAddWorld;

        p.Modified = true;

        return ret;
    }

}
