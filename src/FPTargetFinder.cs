/*
 * Picks a mob for the first-person camera to look at while aiming mode is on. Each frame Update
 * flips the mode when the aiming button goes down, clears the target and, if the mode is on, runs
 * FindNearestMob over the shared mob list. The winner's position plus a height offset is written
 * into a scratch transform, which is then the target. That transform, or null, is passed to
 * FirstPersonControl.SetLookAtTarget every frame. The scratch transform lives from OnEnable to
 * OnDisable, and Start must cache the camera parent before Update runs.
 */
using Core.Character.FirstPersonHands;
using Core.Environments;
using CustomInput;
using GALMEZA;
using UnityEngine;

public class FPTargetFinder : MonoBehaviour
{
    /// <summary>
    /// An aggressive mob within this distance of the camera can be chosen even when it is outside
    /// the view cone.
    /// </summary>
    [SerializeField]
    private float _notInFOVAgressiveRadius = 3f;

    [SerializeField]
    private float _radius = 20f;

    [SerializeField]
    private float _inFOVAngle = 90f;

    [SerializeField]
    private string _aimingButtonName = "Aiming";

    [SerializeField]
    private LayerMask _borderLayers;

    [SerializeField]
    private Vector3 _humanoidLookAtOffset = Vector3.up * 1.5f;

    [SerializeField]
    private Vector3 _animalLookAtOffset = Vector3.up * 0.5f;

    /// <summary>
    /// Toggled by each press of the aiming button, not held.
    /// </summary>
    private bool _isActive;

    private Transform _cameraPoint;

    private Transform _targetTrans;

    /// <summary>
    /// One scratch object is reused for every target, so GetTargetTrans returns this same instance
    /// whenever a mob is found.
    /// </summary>
    private Transform _tempTargetTrans;

    private FirstPersonControl _firstPersonControl;

    private Ray _ray;

    private RaycastHit _raycastHit;

    public bool IsActive()
    {
        return _isActive;
    }

    public Transform GetTargetTrans()
    {
        return _targetTrans;
    }

    private void OnEnable()
    {
        _tempTargetTrans = new GameObject("TargetFinderTempTarget").transform;
    }

    private void OnDisable()
    {
        if (_tempTargetTrans != null)
        {
            Destroy(_tempTargetTrans.gameObject);
        }
    }

    private void Start()
    {
        _firstPersonControl = GetComponent<FirstPersonControl>();
        _cameraPoint = _firstPersonControl.CameraParent.transform;
    }

    private void Update()
    {
        if (CustomButton.AllButtons[_aimingButtonName].GetButtonDown())
        {
            _isActive = !_isActive;
        }

        // Cleared every frame so that, when the mode is off or no mob qualifies, the controller
        // receives null rather than last frame's target.
        _targetTrans = null;
        if (_isActive)
        {
            UpdateTarget();
        }

        _firstPersonControl.SetLookAtTarget(_targetTrans);
    }

    private void UpdateTarget()
    {
        AbstractMob abstractMob = FindNearestMob();
        if (abstractMob != null)
        {
            SetCurrentTarget(abstractMob.transform.position, abstractMob.IsHuman());
        }
    }

    private void SetCurrentTarget(Vector3 position, bool isHuman)
    {
        // A human at (0, 0, 0) gives a look-at point of (0, 1.5, 0) with the default offsets; any
        // other mob gives (0, 0.5, 0).
        _tempTargetTrans.position = position + ((!isHuman) ? _animalLookAtOffset : _humanoidLookAtOffset);
        _targetTrans = _tempTargetTrans;
    }

    /// <summary>
    /// Once an aggressive mob is chosen, later passive mobs are skipped even when nearer; otherwise
    /// a nearer candidate replaces the current one. So the order of the list matters: [passive at
    /// 5, aggressive at 8] keeps the passive mob because 8 is not below 5, while [aggressive at 8,
    /// passive at 5] keeps the aggressive one.
    /// </summary>
    private AbstractMob FindNearestMob()
    {
        AbstractMob result = null;
        bool nearestIsAggressive = false;
        float nearestDistance = float.PositiveInfinity;
        for (int i = 0; i < AbstractMob.AbstractMobs.Count; i++)
        {
            AbstractMob abstractMob = AbstractMob.AbstractMobs[i];
            bool isAggressive = abstractMob.IsAgressive();
            if (nearestIsAggressive && !isAggressive)
            {
                continue;
            }

            // Distance and angle are measured from the camera to the mob's ranged aim point, while
            // the look-at point in SetCurrentTarget is built from the mob's transform position.
            Vector3 position = abstractMob.GetRangedAimPoint().position;
            Vector3 heading = position - _cameraPoint.position;
            if (abstractMob.CanBeDamaged())
            {
                float magnitude = heading.magnitude;
                // The tests run in this order: inside the view angle, or aggressive and within the
                // close radius; then within _radius; then nearer than the best so far; then no
                // obstacle in the way. Because && short-circuits, the raycast is only cast for
                // mobs that pass the cheaper checks.
                if ((InFOV.IsInFOVInAngles(_cameraPoint.position, _cameraPoint.forward, position, _inFOVAngle) || (isAggressive && magnitude <= _notInFOVAgressiveRadius)) && IsInRadius(magnitude) && IsTargetNearer(magnitude, nearestDistance) && IsTargetAvailable(heading, magnitude))
                {
                    nearestIsAggressive = isAggressive;
                    nearestDistance = magnitude;
                    result = abstractMob;
                }
            }
        }

        return result;
    }

    private bool IsInRadius(float distanceToTarget)
    {
        return distanceToTarget <= _radius;
    }

    private bool IsTargetNearer(float distanceToTarget, float distanceToNearer)
    {
        return distanceToTarget < distanceToNearer;
    }

    private bool IsTargetAvailable(Vector3 heading, float distanceToTarget)
    {
        _ray.origin = _cameraPoint.position;
        // Dividing by the magnitude already computed normalizes the heading without calling sqrt
        // again.
        _ray.direction = heading / distanceToTarget;
        // False when a non-trigger collider on _borderLayers lies within the target distance along
        // the heading.
        return !Physics.Raycast(_ray, out _raycastHit, distanceToTarget, _borderLayers, QueryTriggerInteraction.Ignore);
    }
}
