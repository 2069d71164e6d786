/*
 * Runs iTween paths on this object one after another as a test. Start waits half a second, gathers
 * the registered paths whose keys match PathName, and plays each through DoPath, waiting for it to
 * end before starting the next, and repeats while Loop is set. GetPathTime gives each run's
 * duration, which DoPath uses for the tween or for the wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButterflyPathTester : MonoBehaviour {
    public string PathName;
    public float UnitsPerSecond;
    public bool OrientToPath = true;
    public bool Loop = true;
    public iTween.EaseType EaseType = iTween.EaseType.linear;
    public float LookTime = 0.25f;

    public bool UseSpeed = true;
    /// <summary>
    /// Any value above zero overrides the speed-based duration in GetPathTime; the default -1
    /// leaves it to be computed.
    /// </summary>
    public float Time = -1f;

	// Use this for initialization
	IEnumerator Start () {
        yield return new WaitForSeconds(0.5f);

        KeyValuePair<string, iTweenPath>[] paths = GatherPaths(PathName);
        while(Loop && paths.Length > 0) {
            for(int i = 0 ; i < paths.Length ; i++) {
                float t = GetPathTime(paths[i].Value);
                yield return StartCoroutine(DoPath(paths[i], t));
            }
        }
	}

    // Update is called once per frame
    void Update () {
	
	}

    /// <summary>
    /// "all" in any casing returns every registered path. Any other name is lowercased, and two
    /// passes count and then copy the entries whose keys start with it, so the array is sized
    /// exactly; the key comparison itself is case-sensitive.
    /// </summary>
    KeyValuePair<string, iTweenPath>[] GatherPaths(string pathName) {
        pathName = pathName.ToLower();
        if(pathName == "all") {
            // gather all the ones that aren't yet gathered
            var all = new KeyValuePair<string, iTweenPath>[iTweenPath.paths.Values.Count];
            int i = 0;
            foreach(KeyValuePair<string, iTweenPath> kvp in iTweenPath.paths) {
                all[i] = kvp;
                i++;
            }
            return all;
        }

        int ct = 0;
        foreach(string key in iTweenPath.paths.Keys) {
            if(key.StartsWith(pathName)) // if it's an expected path
                ct++;
        }

        var matching = new KeyValuePair<string, iTweenPath>[ct];
        int j = 0;
        foreach(KeyValuePair<string, iTweenPath> kvp in iTweenPath.paths) {
            if(kvp.Key.StartsWith(pathName)) // if it's an expected path
                matching[j++] = kvp;
        }

        return matching;
    }

    float GetPathTime(iTweenPath p) {
        if (Time > 0f)
            return Time;

        // calculate the time from speed
        float t = 0f;
        Vector3[] nodes = p.nodes.ToArray();
        // Sums straight-line distances between consecutive nodes: (0,0,0), (3,4,0), (3,4,5) give 5
        // + 5 = 10 units, or 5 seconds at UnitsPerSecond 2. Fewer than two nodes gives 0, which
        // the floor below raises to 0.1.
        for(int j = 1 ; j < nodes.Length ; j++) {
            t += (nodes[j-1] - nodes[j]).magnitude;
        }
        float final = t / UnitsPerSecond;
        return Mathf.Max(final, 0.1f);
    }

    IEnumerator DoPath(KeyValuePair<string, iTweenPath> path, float t) {
        Debug.Log("Path " + path.Key + " " + t);
        Vector3[] nodes = path.Value.nodes.ToArray();
        transform.localPosition = nodes[0];

        if(UseSpeed) {
            iTween.MoveTo(this.gameObject, iTween.Hash("path", nodes, "speed", UnitsPerSecond,
                "orienttopath", OrientToPath, "easetype", EaseType, "looktime", LookTime, "movetopath", false));
        } else {

            iTween.MoveTo(this.gameObject, iTween.Hash("path", nodes, "time", t,
                "orienttopath", OrientToPath, "easetype", EaseType, "looktime", LookTime, "movetopath", false));
         }
        // Waits the estimated time plus a margin, then polls until iTween removes its component,
        // so the next path never starts while this tween is still moving the object.
        yield return new WaitForSeconds(t + 0.1f);
        while(GetComponent<iTween>() != null) {
            yield return new WaitForEndOfFrame();
        }
    }
}
