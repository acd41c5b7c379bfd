// Stand-in for A* Pathfinding Project's Seeker and Path: with no scene graph a path is the straight
// line from its start to its end, found at once.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
    }

    public class Seeker : MonoBehaviour
    {
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            var path = new Path();
            path.vectorPath.Add(start);
            path.vectorPath.Add(end);
            callback?.Invoke(path);
            return path;
        }
    }
}
