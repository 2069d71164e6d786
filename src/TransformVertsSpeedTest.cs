/*
 * Speed test for transforming mesh data: Start caches the vertex and normal arrays and the
 * transform of every child mesh filter, and each Update runs every vertex through TransformPoint
 * and every normal through the rotation, timed between creating a ProfileStruct and calling its
 * Report.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransformVertsSpeedTest : MonoBehaviour {
    private List<Vector3[]> VertsList = new List<Vector3[]>();
    private List<Vector3[]> Normals = new List<Vector3[]>();
    private List<Transform> Txs = new List<Transform>();
    
    void Start() {
        MeshFilter[] mfs = GetComponentsInChildren<MeshFilter>();
        
        for (int i = 0; i < mfs.Length; ++i) {
            VertsList.Add(mfs[i].mesh.vertices);
            Normals.Add(mfs[i].mesh.normals);
            Txs.Add(mfs[i].transform);
            // Only the second mesh filter is dumped: counts, then vertices, normals and UVs as
            // Vector3 and Vector2 literal lines, and triangle indices three per line, ready to
            // paste into code. Normals and UVs are read at vertex indices, so they must be as long
            // as the vertex array.
            if (i == 1) {
                Debug.Log("n Verts: " + mfs[i].mesh.vertices.Length);
                Debug.Log("n Norms: " + mfs[i].mesh.normals.Length        );
                Debug.Log("n Uvs: " + mfs[i].mesh.uv.Length);
                int max = mfs[i].mesh.vertices.Length;
                string sVerts = string.Empty;
                string sNorms = string.Empty;
                string sTris = string.Empty;
                string sUvs = string.Empty;
                for (int nVert = 0; nVert < max; ++nVert) {
                    sVerts += "new Vector3(" + mfs[i].mesh.vertices[nVert].x + "f, " + mfs[i].mesh.vertices[nVert].y + "f, " + mfs[i].mesh.vertices[nVert].z + "f),\n";
                    sNorms += "new Vector3(" + mfs[i].mesh.normals[nVert].x + "f, " + mfs[i].mesh.normals[nVert].y + "f, " + mfs[i].mesh.normals[nVert].z + "f),\n";
                    sUvs += "new Vector2(" + mfs[i].mesh.uv[nVert].x + "f, " + mfs[i].mesh.uv[nVert].y + "f),\n";
                }
                max = mfs[i].mesh.triangles.Length;
                for (int nTri = 0; nTri < max/3; ++nTri) {
                    sTris += mfs[i].mesh.triangles[nTri * 3] + ", " + mfs[i].mesh.triangles[nTri * 3 + 1] + ", " + mfs[i].mesh.triangles[nTri * 3 + 2] + ",\n";
                }
                
                Debug.Log(sVerts);
                Debug.Log(sNorms);
                Debug.Log(sUvs);
                Debug.Log(sTris);
            }
        }
    }
    
    void Update() {
        ProfileStruct ps = new ProfileStruct();
        int j = VertsList.Count;
        for (int i = 0; i < j; i++) {
            Transform tx = Txs[i];
            Vector3 ret = Vector3.zero;
            // Each result overwrites ret; only the cost of the calls is measured here.
            foreach (Vector3 vert in VertsList[i]) {
                ret = tx.TransformPoint(vert);
            }
            foreach (Vector3 norm in Normals[i]) {
                ret = tx.rotation * norm;
            }
            Vector3 ret2 = ret;
            ret = ret2;
        }
        ps.Report();
    }
}
