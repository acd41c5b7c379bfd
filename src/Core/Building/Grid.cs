/*
 * Maps world positions to integer cell indices on a regular 3D grid that starts at StartPoint, and
 * maps indices back to cell centres. Cell sizes must be non-zero.
 */
using UnityEngine;

namespace Core.Building
{
    [System.Serializable]
    public class Grid
    {
        public int X;
        public int Y;
        public int Z;
        public float CellSizeX;
        public float CellSizeY;
        public float CellSizeZ;
        public Vector3 StartPoint;

        private Vector3 _offsetToCenter
        {
            get { return new Vector3(CellSizeX * 0.5f, CellSizeY * 0.5f, CellSizeZ * 0.5f); }
        }

        /// <summary>
        /// Floors each axis, so negative offsets fall into negative cells. With StartPoint 0 and a
        /// cell size of 2, x = 3.5 gives 1 and x = -0.5 gives -1.
        /// </summary>
        public Vector3Int GetIdx(Vector3 worldPosition)
        {
            Vector3 delta = worldPosition - StartPoint;

            return new Vector3Int(
                Mathf.FloorToInt(delta.x / CellSizeX),
                Mathf.FloorToInt(delta.y / CellSizeY),
                Mathf.FloorToInt(delta.z / CellSizeZ)
            );
        }

        /// <summary>
        /// Returns the cell's centre, not its corner. With StartPoint 0 and a cell size of 2, index
        /// 1 gives 2 + 1 = 3.
        /// </summary>
        public Vector3 GetWorldPositionFrom(Vector3Int gridIdx)
        {
            return (StartPoint + new Vector3(gridIdx.x * CellSizeX, gridIdx.y * CellSizeY, gridIdx.z * CellSizeZ)) +
                   _offsetToCenter;
        }

        /// <summary>
        /// Snaps any world point to the centre of the cell that contains it.
        /// </summary>
        public Vector3 GetWorldPositionFrom(Vector3 input)
        {
            var result = GetIdx(input);
            return GetWorldPositionFrom(result);
        }
    }
}
