// Stand-in for A* Pathfinding Project's AstarPath and AstarData: there is no scene graph here, so the
// walkable space is everywhere. The pathfinder is made on first use and the nearest walkable point to
// any position is the position itself.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    private static AstarPath _active;

    public static AstarPath active
    {
        get
        {
            if (_active == null)
            {
                var go = new GameObject("AstarPath");
                DontDestroyOnLoad(go);
                _active = go.AddComponent<AstarPath>();
            }
            return _active;
        }
    }

    private void Awake()
    {
        _active = this;
    }

    public NNInfo GetNearest(Vector3 position)
    {
        return new NNInfo(position);
    }
}

namespace Pathfinding
{
    public class AstarData
    {
        public static AstarPath active
        {
            get { return AstarPath.active; }
        }
    }

    public abstract class GraphNode
    {
    }

    public struct NNInfo
    {
        public readonly Vector3 position;

        public NNInfo(Vector3 position)
        {
            this.position = position;
        }
    }

    public class NavmeshCut : MonoBehaviour
    {
    }
}

namespace Pathfinding.RVO
{
    public class RVOController : MonoBehaviour
    {
    }
}
