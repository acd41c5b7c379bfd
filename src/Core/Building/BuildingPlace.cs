/*
 * Builds a flat grid of box-collider cells under this object from the editor context menu. It can
 * also draw the same grid as red wire cubes in the scene view. Generate and OnDrawGizmos use the
 * same offset formula, so the gizmos preview exactly where Generate will place colliders.
 */
using UnityEngine;

namespace Core.Building
{
    public class BuildingPlace : MonoBehaviour
    {
        [SerializeField] private int _width = 20;
        [SerializeField] private int _height = 20;
        [SerializeField] private Vector3 _segmentSize = Vector3.one * 2;

        [SerializeField] private bool _isDrawGizmos;

        [ContextMenu("Generate")]
        private void Generate()
        {
            // Children are copied into an array before any are destroyed, because destroying while
            // indexing up to childCount would shift the indices and skip every other child.
            Transform[] children = new Transform[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                children[i] = transform.GetChild(i);
            }

            for (int i = 0; i < children.Length; i++)
            {
                DestroyImmediate(children[i].gameObject);
            }

            for (int i = 0; i < _width; i++)
            {
                for (int j = 0; j < _height; j++)
                {
                    // The outer index i runs over _width but steps along Z, and the inner j runs
                    // over _height but steps along X. With the default 2-unit segments, Cell_3_1
                    // sits 6 units right and 2 units forward of this transform.
                    Vector3 offsetX = Vector3.right * j * _segmentSize.x;
                    Vector3 offsetZ = Vector3.forward * i * _segmentSize.z;
                    var position = transform.position + offsetX + offsetZ;
                    var cell = new GameObject("Cell_" + j + "_" + i)
                    {
                        transform = {position = position}
                    };
                    cell.transform.SetParent(transform);
                    var collider = cell.AddComponent<BoxCollider>();
                    // The collider is centred on its grid point and is one segment in size, and
                    // cells are spaced one segment apart, so neighbouring cells touch without
                    // overlapping.
                    collider.size = _segmentSize;
                }
            }
        }

        private void OnDrawGizmos()
        {
            if (!_isDrawGizmos)
                return;
            for (int i = 0; i < _width; i++)
            {
                for (int j = 0; j < _height; j++)
                {
                    Gizmos.color = Color.red;
                    Vector3 offsetX = Vector3.right * j * _segmentSize.x;
                    Vector3 offsetZ = Vector3.forward * i * _segmentSize.z;
                    Gizmos.DrawWireCube(transform.position + offsetX + offsetZ, _segmentSize);
                }
            }
        }
    }
}
