/*
 * Shows a blue sphere at Center and one sphere per position, red where the matching Hits entry is
 * set and white otherwise, then hides the whole object after five seconds. PrepareViewing creates
 * the spheres and arrays, and Setup relies on them, so it has to run first.
 */
using UnityEngine;
using System.Collections;

public class FatFingerPosition : MonoBehaviour {
    public Vector3 Center;
    public float GizmoRadius = 0.2f;
    public Vector3[] Positions;
    public bool[] Hits;

    GameObject C;
    GameObject[] X;

    public void Setup(int nPositions) {
        C.transform.position = Center;
        for(int i = 0 ; i < nPositions ; i++) {
            X[i].transform.position = Positions[i];
            if (Hits[i]) X[i].renderer.material.color = Color.red;
            else X[i].renderer.material.color = Color.white;
        }
        // Restarting the timer gives each Setup call a fresh five seconds before deactivation.
        StopCoroutine("DisableTimer");
        StartCoroutine("DisableTimer");
    }

    IEnumerator DisableTimer() {
        yield return new WaitForSeconds(5f);
        gameObject.SetActive(false);
    }

    public void PrepareViewing(int nPositions) {
        // Only the first call builds anything; later calls keep the original sphere count even if
        // nPositions differs.
        if (C != null) return;
        C = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        C.transform.localScale = new Vector3(GizmoRadius, GizmoRadius, GizmoRadius);
        C.renderer.material.color = Color.blue;
        C.transform.parent = this.transform;

        Positions = new Vector3[nPositions];
        Hits = new bool[nPositions];
        X = new GameObject[nPositions];

        for(int i = 0 ; i < nPositions ; i++) {
            X[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            X[i].transform.localScale = new Vector3(GizmoRadius, GizmoRadius, GizmoRadius);
            X[i].transform.parent = this.transform;
        }
    }
}
