// Stand-in for A* Pathfinding Project's AstarPath and AstarData, with the GraphNode, NavmeshCut and
// RVOController types the game names: there is no scene graph here, so the walkable space is
// everywhere. The pathfinder is made on first use and the nearest walkable point to any position is
// the position itself. A GraphNode holds nothing; a NavmeshCut cuts nothing and an RVOController
// steers nothing: they are bare behaviours the game only finds and switches on and off.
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
