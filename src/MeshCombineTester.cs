using UnityEngine;

/// <summary>
/// This script is used to combine all of the children tiles of a single tile at run time.
/// This is a silly test script - the proper place to do this is in the Maya scene itself before
/// exporting.
/// </summary>
[RequireComponent(typeof (MeshFilter))]
[RequireComponent(typeof (MeshRenderer))]
public class MeshCombineTester : MonoBehaviour
{
    void Start()
    {
        // Every MeshFilter below this object is combined, including this object's own filter if it
        // already holds a mesh.
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];

        for(int i = 0; i < meshFilters.Length; ++i)
        {
            combine[i].mesh = meshFilters[i].sharedMesh;
            combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
            // Sources are hidden rather than destroyed, so their shared meshes stay valid for the
            // combine below.
            meshFilters[i].gameObject.SetActive(false);
        }

        // A fresh mesh is assigned first so CombineMeshes writes into a new instance, not into a
        // shared asset.
        transform.GetComponent<MeshFilter>().mesh = new Mesh();
        transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
        transform.gameObject.SetActive(true);
        transform.position = Vector3.zero;
    }
}
