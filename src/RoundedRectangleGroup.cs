using UnityEngine;
using System.Collections.Generic;

//This is a component created by when a rounded rectangle is requested.
//The component contains a list of rendered instances and all mesh infomation.
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class RoundedRectangleGroup : MonoBehaviour
{
    private Mesh mMesh;
    private Renderer mRenderer;
    public Texture2D RoundedTex;

    public int MaxInstances = 4; //instead of maxing the parent list

    public float RoundednessCoeff = 0.1f; //roudness factor

    public float CameraDistWorld = 10;  //how far from the camera the center of these should be; there is no length unit in these, what's 10 exactly? Ehhh!


    //private arrays until built before mesh update
    Vector3[] vertices;
    Vector3[] normals;
    Color[] colors;
    Vector2[] texCoords;
    int[] triangles;

    //list of rects in this group
    List<RoundedRectangle> mRects;

    //is everything up to date or not?
    public bool Modified { get; set; }
    public List<RoundedRectangle> Rects { get { return mRects; } }

    //i.e. as applicable from component public variables
    protected static int VERTS_PER_INSTANCE = 16;
    /// <summary>
    /// Nine quads of two triangles each would need 54 indices; 42 covers only seven, as the
    /// topology below writes them.
    /// </summary>
    protected static int INDICES_PER_INSTANCE = 42;

    /// <summary>
    /// Vertex arrays are sized once for MaxInstances; rects past that count are skipped by
    /// UpdateMesh.
    /// </summary>
    protected int numVerts { get { return MaxInstances * VERTS_PER_INSTANCE; } }
    protected int numIndices(int instances) { return instances * INDICES_PER_INSTANCE; }


    /// <summary>
    /// Half the roundness factor; with RoundednessCoeff 0.1 the corner band takes 0.05 of the
    /// texture on each side.
    /// </summary>
    public float RoundC { get { return RoundednessCoeff * 0.5f; } } //just a convenience coefficient for the shader


    //factory
    public RoundedRectangle MakeRect()
    {
        return RoundedRectangle.Make(this);
    }

    public RoundedRectangle MakeRect(Vector2 centerPx, Vector2 extentsPx, Color color, float camDistAdd = 0)
    {
        RoundedRectangle c = RoundedRectangle.Make(this, centerPx, extentsPx, color, camDistAdd);

        mRects.Add(c);

        return c;
    }

    //clears out an item if it's here
    public bool HasRect(RoundedRectangle rr)
    {
        return mRects.Contains(rr);
    }
    public bool Remove(RoundedRectangle rr)
    {
        bool tmp = mRects.Remove(rr);
        if (tmp)
        {
            Modified = true;
        }

        return tmp;
    }
    public void Clear()
    {
        Modified = true;
        mRects.Clear();
    }

    void Awake()
    {
        mRects = new List<RoundedRectangle>();

        GetComponent<MeshFilter>().mesh = mMesh = new Mesh();
        
        //activate this when in a working scene
        mMesh.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable;

        //get mesh render component
        //need this because otherwise unity complains that mesh is null via the filter
        mRenderer = GetComponent<Renderer>();

        int nVert = numVerts;

        //array generation & mesh assignment
        vertices = new Vector3[nVert];
        colors = new Color[nVert];
        texCoords = new Vector2[nVert];
        normals = new Vector3[nVert];

        //geometry changes every frame, so pretend to keep assignment constant
        mMesh.vertices = vertices;
        mMesh.colors = colors;
        mMesh.uv = texCoords;

    }


    void UpdateMesh()
    {
        //otherwise in-place initialization
        int inst = 0;
        int numRects = mRects.Count;

        // The index array is sized from the full rect count, but the loop stops at MaxInstances,
        // leaving the remaining indices at zero.
        triangles = new int[numIndices(numRects)];

        int iOffs = 0;
        int vOffs = 0;
        foreach (RoundedRectangle rr in mRects)
        {
            SetupGeometry(rr, vOffs);
            SetupTopology(iOffs, vOffs);

            iOffs += INDICES_PER_INSTANCE;
            vOffs += VERTS_PER_INSTANCE;

            inst++;
            // The counter is checked after the rect is written, so at most MaxInstances rects are
            // filled before the loop breaks.
            if (inst >= MaxInstances)
            {
                Debug.LogError("Too many instances");
                break;
            }
        }

        //geometry changes every frame, so pretend to keep assignment constant
        mMesh.vertices = vertices;
        mMesh.uv = texCoords;
        mMesh.uv1 = texCoords; //assign this too to shutup a console warning
        mMesh.uv2 = texCoords; //assign this too to shutup a console warning
        mMesh.colors = colors;

        mMesh.normals = normals;
        mMesh.triangles = triangles;
    }


    void SetupGeometry(RoundedRectangle rr, int vOffset)
    {
        float t0 = RoundC;
        float t1 = 1f - RoundC;

        Camera cam = Camera.main;
        Vector3 camf = cam.transform.forward;

        //texture roundness in tex space
        float roundedTexWpx = ((float)RoundedTex.width) * RoundC; //i.e. the width of the quad in PX

        //only out if forced --> reassembling the arrays every time causes shit-tons of garbage
        if (rr.Modified)
        {
            //real scale in pixels (obtain from texture)
            float maxW = Mathf.Max(rr.ExtentsPx.x * 0.5f, roundedTexWpx * 0.5f); //safeguard against modifying coordinates wrong
            float maxH = Mathf.Max(rr.ExtentsPx.y * 0.5f, roundedTexWpx * 0.5f);

            //real extends in pixels
            float Px0 = rr.CenterPx.x - maxW;
            float Px1 = rr.CenterPx.x + maxW;
            float Py0 = rr.CenterPx.y - maxH;
            float Py1 = rr.CenterPx.y + maxH;

            //texture roundness in texture coordinates
            float roundedCoordW = roundedTexWpx * 0.5f / rr.ExtentsPx.x;
            float roundedCoordH = roundedTexWpx * 0.5f / rr.ExtentsPx.y;

            //now lerp between centers of resulting surface quads accordingly
            float u0 = roundedCoordW;
            float u1 = 1f - roundedCoordW;
            //lerp between centers of resulting surface quads accordingly
            float v0 = roundedCoordH;
            float v1 = 1f - roundedCoordH;

            //Some greek letter readable shapes declarations for ray-casts.
            Ray a = cam.ScreenPointToRay(new Vector3(Px0, Py0, 0));
            Ray b = cam.ScreenPointToRay(new Vector3(Px0, Py1, 0));
            Ray g = cam.ScreenPointToRay(new Vector3(Px1, Py1, 0));
            Ray d = cam.ScreenPointToRay(new Vector3(Px1, Py0, 0));

            //i.e. "10 units in front of camera"  //wtf are "units"?

            float camDistWorld = CameraDistWorld + rr.CamDistAdd; //units "10 in front of camera"

            // The plane faces the camera at the given distance, so the four corner rays meet it in
            // a screen-aligned rectangle.
            Plane plane = new Plane(-camf, cam.transform.position + camf * camDistWorld);

            float alpha;
            Vector3 pA, pB, pG, pD;

            IntrxRayPlane.Intersect(a, plane, out alpha, out pA); //point where corner rays hit place perpendicular to camera at specified distance
            IntrxRayPlane.Intersect(b, plane, out alpha, out pB);
            IntrxRayPlane.Intersect(g, plane, out alpha, out pG);
            IntrxRayPlane.Intersect(d, plane, out alpha, out pD);

            //calculate the rest of internal vertexes
            //some greek leter designations like above - this is a bit overkill TBH
            Vector3 pBH, pGH;

            // Vertex rows run from pB (top) toward pA (bottom); v0 and v1 set the two inner rows
            // at the corner band edges.
            pBH = Vector3.Lerp(pB, pA, v1);
            pGH = Vector3.Lerp(pG, pD, v1);

            Vector3 pBL, pGL;

            pBL = Vector3.Lerp(pB, pA, v0);
            pGL = Vector3.Lerp(pG, pD, v0);

            //vertex rows
            vertices[vOffset] = pB;
            vertices[vOffset + 1] = Vector3.Lerp(pB, pG, u0);
            vertices[vOffset + 2] = Vector3.Lerp(pB, pG, u1);
            vertices[vOffset + 3] = pG;

            vertices[vOffset + 4] = pBL;
            vertices[vOffset + 5] = Vector3.Lerp(pBL, pGL, u0);
            vertices[vOffset + 6] = Vector3.Lerp(pBL, pGL, u1);
            vertices[vOffset + 7] = pGL;

            vertices[vOffset + 8] = pBH;
            vertices[vOffset + 9] = Vector3.Lerp(pBH, pGH, u0);
            vertices[vOffset + 10] = Vector3.Lerp(pBH, pGH, u1);
            vertices[vOffset + 11] = pGH;

            vertices[vOffset + 12] = pA;
            vertices[vOffset + 13] = Vector3.Lerp(pA, pD, u0);
            vertices[vOffset + 14] = Vector3.Lerp(pA, pD, u1);
            vertices[vOffset + 15] = pD;

            // The corners are cached so later rebuilds copy them instead of casting rays again.
            for (int c = 0; c < VERTS_PER_INSTANCE; ++c)
                rr.Positions[c] = vertices[vOffset + c];

            rr.Modified = false;
        }
        else
        {
            //reuse the saved positions

            for (int c = 0; c < VERTS_PER_INSTANCE; ++c)
                vertices[vOffset + c] = rr.Positions[c];
        }

        //texture quad coordinates assignement
        texCoords[vOffset] = new Vector2(0, 0);
        texCoords[vOffset + 1] = new Vector2(t0, 0);
        texCoords[vOffset + 2] = new Vector2(t1, 0);
        texCoords[vOffset + 3] = new Vector2(1, 0);

        texCoords[vOffset + 4] = new Vector2(0, t0);
        texCoords[vOffset + 5] = new Vector2(t0, t0);
        texCoords[vOffset + 6] = new Vector2(t1, t0);
        texCoords[vOffset + 7] = new Vector2(1, t0);

        texCoords[vOffset + 8] = new Vector2(0, t1);
        texCoords[vOffset + 9] = new Vector2(t0, t1);
        texCoords[vOffset + 10] = new Vector2(t1, t1);
        texCoords[vOffset + 11] = new Vector2(1, t1);

        texCoords[vOffset + 12] = new Vector2(0, 1);
        texCoords[vOffset + 13] = new Vector2(t0, 1);
        texCoords[vOffset + 14] = new Vector2(t1, 1);
        texCoords[vOffset + 15] = new Vector2(1, 1);

        //paint it all 
        for (int c = vOffset; c < vOffset + VERTS_PER_INSTANCE; ++c)
        {
            // Normals face the camera, matching the plane the corners were projected onto.
            normals[c] = -camf;
            colors[c] = rr.C;
        }

    }


    /// <summary>
    /// Vertices form a 4x4 grid, rows 0-3, 4-7, 8-11 and 12-15; each pair of triangles covers one
    /// cell of that grid.
    /// </summary>
    void SetupTopology(int iOffset, int vOffset)
    {
        //bottom
        triangles[iOffset] = vOffset;
        triangles[iOffset + 1] = vOffset + 1;
        triangles[iOffset + 2] = vOffset + 4;

        triangles[iOffset + 3] = vOffset + 4;
        triangles[iOffset + 4] = vOffset + 1;
        triangles[iOffset + 5] = vOffset + 5;
        //
        triangles[iOffset + 6] = vOffset + 2;
        triangles[iOffset + 7] = vOffset + 3;
        triangles[iOffset + 8] = vOffset + 6;

        triangles[iOffset + 9] = vOffset + 6;
        triangles[iOffset + 10] = vOffset + 3;
        triangles[iOffset + 11] = vOffset + 7;

        //here comes the dirt
        triangles[iOffset + 12] = vOffset + 8;
        triangles[iOffset + 13] = vOffset + 9;
        triangles[iOffset + 14] = vOffset + 12;

        triangles[iOffset + 15] = vOffset + 12;
        triangles[iOffset + 16] = vOffset + 9;
        triangles[iOffset + 17] = vOffset + 13;
        //
        triangles[iOffset + 18] = vOffset + 10;
        triangles[iOffset + 19] = vOffset + 11;
        triangles[iOffset + 20] = vOffset + 14;

        triangles[iOffset + 21] = vOffset + 14;
        triangles[iOffset + 22] = vOffset + 11;
        triangles[iOffset + 23] = vOffset + 15;

        //sides
        //
        //left
        triangles[iOffset + 24] = vOffset + 4;
        triangles[iOffset + 25] = vOffset + 5;
        triangles[iOffset + 26] = vOffset + 8;

        triangles[iOffset + 27] = vOffset + 8;
        triangles[iOffset + 28] = vOffset + 5;
        triangles[iOffset + 29] = vOffset + 9;

        //right
        triangles[iOffset + 30] = vOffset + 6;
        triangles[iOffset + 31] = vOffset + 7;
        triangles[iOffset + 32] = vOffset + 10;

        triangles[iOffset + 33] = vOffset + 10;
        triangles[iOffset + 34] = vOffset + 7;
        triangles[iOffset + 35] = vOffset + 11;

        //middle column
        triangles[iOffset + 36] = vOffset + 1;
        triangles[iOffset + 37] = vOffset + 2;
        triangles[iOffset + 38] = vOffset + 13;

        triangles[iOffset + 39] = vOffset + 13;
        triangles[iOffset + 40] = vOffset + 2;
        triangles[iOffset + 41] = vOffset + 14;
    }

    //adds an existing rect to this group
    public void Add(RoundedRectangle rr)
    {
        mRects.Add(rr);
        Modified = true;
    }

    /// <summary>
    /// With no rects the renderer is hidden; otherwise the mesh is rebuilt only on frames where
    /// something was marked modified.
    /// </summary>
    void Update()
    {
        //nothing to draw
        if (mRects.Count <= 0)
        {
            mRenderer.enabled = false;
            return;
        }

        if (Modified)
        {
            mRenderer.enabled = true;
            UpdateMesh();
            Modified = false;
        }
    }
}
