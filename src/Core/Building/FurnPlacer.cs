/*
 * Waits two frames, then casts a ray straight down from _rayOriginPoint and reparents this object
 * under the first hit that has a BuildUnit, so the furniture moves with the piece it stands on. If
 * no such hit lies within _rayDistance, the object stays where it is.
 */
using System.Collections;
using UnityEngine;

namespace Core.Building
{
    public class FurnPlacer : MonoBehaviour
    {
        [SerializeField] private LayerMask _layerMask;
        [SerializeField] private Transform _rayOriginPoint;
        [SerializeField] private float _rayDistance = 0.5f;

        private IEnumerator Start()
        {
            yield return null;
            yield return null;
            RaycastHit[] hit = Physics.RaycastAll(_rayOriginPoint.position, Vector3.down, _rayDistance, _layerMask, QueryTriggerInteraction.Collide);
            // index starts at hit.Length to mean not found. RaycastAll results are not sorted by
            // distance, so first means first in the array, not nearest.
            int index = hit.Length;
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].transform.GetComponent<BuildUnit>() != null)
                {
                    index = i;
                    break;
                }
            }
            
            if (index >= hit.Length)
                yield break;
            // SetParent keeps the world pose by default, so the object does not move.
            transform.SetParent(hit[index].transform);
        }
    }
}
