// Stand-in for iTweenPath, iTween's path component: a named list of nodes that iTween.GetPath finds by name
// while the component is enabled.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    void OnEnable() { paths[pathName.ToLowerInvariant()] = this; }

    void OnDisable()
    {
        iTweenPath p;
        if (paths.TryGetValue(pathName.ToLowerInvariant(), out p) && p == this) paths.Remove(pathName.ToLowerInvariant());
    }

    /// <summary>The nodes of the enabled path of that name (any case), or null if there is none.</summary>
    public static Vector3[] GetPath(string requestedName)
    {
        iTweenPath p;
        if (requestedName != null && paths.TryGetValue(requestedName.ToLowerInvariant(), out p) && p != null) return p.nodes.ToArray();
        Debug.Log("iTweenPath.GetPath: no path named " + requestedName);
        return null;
    }
}
