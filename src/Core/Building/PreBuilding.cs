/*
 * Drives a building-piece ghost. Each frame it raycasts from the camera, picks the BuildParameters
 * entry that accepts the hit collider, and snaps to the nearest anchor that entry accepts. When
 * the Build button is released and stability is at least its minimum, it spawns _nextBuildingLevel
 * at the ghost's pose. The spawned piece is parented next to the anchor, and the enclosing
 * Building recalculates stability one frame later.
 */
using System.Collections;
using UnityEngine;

namespace Core.Building
{
    [RequireComponent(typeof(Stability))]
    public class PreBuilding : MonoBehaviour
    {
        [SerializeField] private GameObject _nextBuildingLevel;
        [SerializeField] private float _buildDistance = 30;
        [SerializeField] private float _buildWidth = 0.25f;
        [SerializeField] private BuildParameters[] _builds;
        [SerializeField] private LayerMask _buildingLayers;

        [SerializeField] private int _deltaRot = 90;

        private Transform _mainBuilder;
        private Stability _stability;
        /// <summary>
        /// Fixed buffer for the overlap query. At most 10 colliders are seen per frame, and any
        /// others are dropped.
        /// </summary>
        private Collider[] _collider = new Collider[10];

        private Transform _selfTrans;

        private RaycastHit _hit;
        private Transform _parentTransform;

        /// <summary>
        /// Keeps its last value when no entry accepts the current hit, and stays null until the
        /// first match.
        /// </summary>
        private BuildParameters _actualBuild;

        void Start()
        {
            _mainBuilder = FindObjectOfType<Building>().transform;
            _stability = GetComponent<Stability>();
        }

        private void OnEnable()
        {
            _selfTrans = transform;
        }

        private void OnDisable()
        {
            _selfTrans = null;
        }

        /// <summary>
        /// Stability is reset to 0 every frame, so it stays 0 unless an anchor is found. The
        /// raycast uses every layer and includes triggers.
        /// </summary>
        void Update()
        {
            _stability.SetStability(0);
            Transform camTrans = Camera.main.transform;

            if (Physics.Raycast(new Ray(camTrans.position, camTrans.forward), out _hit, _buildDistance, -1,
                QueryTriggerInteraction.Collide))
            {
                for (int i = 0; i < _builds.Length; i++)
                {
                    if (_builds[i].CheckAnchor(_hit.collider))
                    {
                        _actualBuild = _builds[i];
                        break;
                    }
                }

                Transform result = FindNearestAnchor(_hit, _actualBuild);
                if (result != null)
                {
                    // Stability is calculated before the ghost is moved onto the anchor.
                    _stability.CalculateStability(false);
                    Vector3 tempAngle = result.eulerAngles;

                    // The anchor is rotated to the optimal angle only while MoveAnchorToPosition
                    // reads it, then restored, so the ghost gets that angle and the anchor keeps
                    // its own.
                    _actualBuild.GetOptimalAnchorAngle(result, _selfTrans, camTrans, ref tempAngle, _deltaRot);

                    Vector3 defaultAngle = result.eulerAngles;
                    result.eulerAngles = tempAngle;
                    _actualBuild.MoveAnchorToPosition(result, _selfTrans);
                    result.eulerAngles = defaultAngle;
                    // Remembered so Build can parent the new piece next to the anchor.
                    _parentTransform = result.parent;
                    
                    // Too little stability blocks building, but the ghost still snaps to the
                    // anchor.
                    if (_stability.GetStability() < _stability.GetMinStability())
                    {
                        return;
                    }

                    if (CustomInput.CustomButton.AllButtons["Build"].GetButtonUp())
                    {
                        Build();
                    }
                }
                else
                {
                    MoveToNewPos(_hit.point, Quaternion.identity);
                }
            }
            else
            {
                MoveToNewPos(camTrans.position + camTrans.forward * _buildDistance, Quaternion.identity);
            }
        }

        /// <summary>
        /// Searches a sphere of radius _buildWidth around the hit for colliders on the building
        /// layers, ignoring triggers. It keeps only those that the chosen entry accepts and that
        /// have a valid angle, and picks the one whose pivot is closest to the hit point. If build
        /// is null, it always returns null.
        /// </summary>
        private Transform FindNearestAnchor(RaycastHit hit, BuildParameters build)
        {
            int _countCollider = Physics.OverlapSphereNonAlloc(hit.point, _buildWidth, _collider, _buildingLayers,
                QueryTriggerInteraction.Ignore);

            float minDist = float.PositiveInfinity;
            Transform result = null;

            for (int i = 0; i < _countCollider; i++)
            {
                Collider findCol = _collider[i];

                if (build != null && build.CheckAnchor(findCol))
                {
                    Vector3 tempAngle = findCol.transform.eulerAngles;
                    if (build.GetOptimalAnchorAngle(findCol.transform, _selfTrans,
                        Camera.main.transform,
                        ref tempAngle, _deltaRot))
                    {
                        float dist = Vector3.Distance(findCol.transform.position, hit.point);

                        if (dist < minDist)
                        {
                            minDist = dist;
                            result = findCol.transform;
                        }
                    }
                }
            }

            return result;
        }

        private void MoveToNewPos(Vector3 newPos, Quaternion newRot)
        {
            _selfTrans.position = newPos;
            _selfTrans.rotation = newRot;
        }

        /// <summary>
        /// The new piece copies the ghost's position, rotation and current stability before it is
        /// parented.
        /// </summary>
        public void Build()
        {
            GameObject nextBuildingLevel = Instantiate(_nextBuildingLevel);
            nextBuildingLevel.transform.position = _selfTrans.position;
            nextBuildingLevel.transform.rotation = _selfTrans.rotation;

            nextBuildingLevel.transform.SetParent(_parentTransform);

            nextBuildingLevel.GetComponent<Stability>().SetStability(_stability.GetStability());
            StartCoroutine(CalculateAfterFrame(nextBuildingLevel));
        }

        /// <summary>
        /// Waits one frame, then has the nearest Building ancestor of the new piece recalculate its
        /// stability.
        /// </summary>
        private IEnumerator CalculateAfterFrame(GameObject nextBuilding)
        {
            yield return null;
            nextBuilding.GetComponentInParent<Building>().CalcStability();
        }
    }
}
