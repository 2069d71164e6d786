using UnityEngine;

/// <summary>
/// This was a test script to test the performance cost of drawing a mesh compared to
/// rendering a quad -- it seems that drawing a mesh has a much higher cost and results in ~20 batched batches
/// so I had changed the implementation of the tile deconstruction effect to work around this by rendering a
/// plane that knew the dimensions of the tile on-demand instead.
/// </summary>
public class TestDrawMesh : MonoBehaviour 
{
    Mesh mesh;
    Material mat;

    int tagId;
    MaterialPropertyBlock propBlock;

    void Awake()
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // Only the shared cube mesh is kept; the temporary GameObject that supplied it is
        // destroyed at once.
        mesh = go.GetComponent<MeshFilter>().sharedMesh;
        GameObject.DestroyImmediate(go);

        mat = new Material(Shader.Find("Diffuse"));

        // The property ID is looked up once here, so Update avoids a string lookup every frame.
        tagId = Shader.PropertyToID("_Color");
        propBlock = new MaterialPropertyBlock();
    }

    void Start () 
    {
        
	}

    void Update()
    {
        // The same property block is reused for all three draws, so it must be cleared before each
        // new color.
        propBlock.Clear();
        propBlock.AddColor(tagId, Color.red);
        // Graphics.DrawMesh draws for this frame only, so it must be called again every Update.
        Graphics.DrawMesh(
            mesh,
            new Vector3(0f, 1f, 0f),
            Quaternion.identity,
            mat,
            0,
            null,
            0,
            propBlock
        );

        propBlock.Clear();
        propBlock.AddColor(tagId, Color.green);
        Graphics.DrawMesh(
            mesh,
            new Vector3(2f, 1f, 0f),
            Quaternion.identity,
            mat,
            0,
            null,
            0,
            propBlock
        );

        propBlock.Clear();
        propBlock.AddColor(tagId, Color.blue);
        Graphics.DrawMesh(
            mesh,
            new Vector3(-2f, 1f, 0f),
            Quaternion.identity,
            mat,
            0,
            null,
            0,
            propBlock
        );
    }
}
