/*
 * Draws a Grid as wire-cube gizmos in the editor and tags it with an integer id that callers
 * compare through IsCorrectGrid.
 */
using UnityEngine;

namespace Core.Building
{
    public class GridVisual : MonoBehaviour
    {
        [SerializeField] private int _id;
        [SerializeField] private Color _color = Color.red;
        [SerializeField] private Grid _gridModel;

        public bool IsCorrectGrid(int id)
        {
            return id == _id;
        }

        public Grid GetGrid()
        {
            return _gridModel;
        }

        /// <summary>
        /// Draws X·Y·Z cubes, one per cell, and draws nothing if any count is zero or less. Each
        /// point goes through GetWorldPositionFrom, which subtracts StartPoint again and snaps to a
        /// cell centre. As a result, the object's position moves the drawn cells only in whole-cell
        /// steps.
        /// </summary>
        private void OnDrawGizmos()
        {
            for (int i = 0; i < _gridModel.Z; i++)
            {
                for (int j = 0; j < _gridModel.Y; j++)
                {
                    for (int k = 0; k < _gridModel.X; k++)
                    {
                        Gizmos.color = _color;

                        Gizmos.DrawWireCube(
                            _gridModel.GetWorldPositionFrom((transform.position + _gridModel.StartPoint) +
                                                            new Vector3(k * _gridModel.CellSizeX,
                                                                j * _gridModel.CellSizeY, i * _gridModel.CellSizeZ)),
                            new Vector3(_gridModel.CellSizeX, _gridModel.CellSizeY, _gridModel.CellSizeZ));
                    }
                }
            }
        }
    }
}
