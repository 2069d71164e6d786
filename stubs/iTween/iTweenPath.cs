// Stand-in for iTweenPath, the named-path component of the iTween asset-store package: a small
// replacement written from its callers in src/.

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named list of nodes placed in the scene. Every enabled path registers itself under its name
/// in lower case, so callers find it by name with GetPath or through paths.
/// </summary>
public class iTweenPath : MonoBehaviour
{
    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    public static Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

    void OnEnable()
    {
        paths[pathName.ToLower()] = this;
    }

    /// <summary>
    /// A copy of the nodes of the named path (any letter case), or null when no such path exists.
    /// </summary>
    public static Vector3[] GetPath(string requestedName)
    {
        iTweenPath path;
        if (paths.TryGetValue(requestedName.ToLower(), out path))
        {
            return path.nodes.ToArray();
        }
        Debug.Log("No path with that name (" + requestedName + ") exists!");
        return null;
    }
}
