using UnityEngine;

namespace Pathfinding
{
	public struct GraphHitInfo
	{
		/// <summary>Origin of the ray</summary>
		public Vector3 origin;

		/// <summary>Point where the ray hit the node</summary>
		public Vector3 point;

		/// <summary>Node which was hit</summary>
		public GraphNode node;

		public Vector3 tangentOrigin;

		public Vector3 tangent;

		/// <summary>Distance from <see cref="origin"/> to <see cref="point"/></summary>
		public float distance => (point - origin).magnitude;

		/// <summary>
		/// This sets only the hit point. Origin stays zero, so distance is point.magnitude, for
		/// example (3,4,0) gives 5. The tangents are zero and node is null.
		/// </summary>
		public GraphHitInfo(Vector3 point)
		{
			tangentOrigin = Vector3.zero;
			origin = Vector3.zero;
			this.point = point;
			node = null;
			tangent = Vector3.zero;
		}
	}
}
