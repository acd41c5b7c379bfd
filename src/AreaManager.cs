/*
 * Unlocks map regions and keeps the bounds within which the global map camera may move. Start
 * syncs each area's enabled flag with the region module and computes the bounds from the enabled
 * areas. When the player reaches an island whose name matches an area's NeededLighthouse, that
 * area is enabled, the camera pans to it and its region material fades; the bounds are then
 * recomputed and the region is activated in the module. Other code reads the bounds through the
 * static instance set in Start.
 */
using System.Collections;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.GlobalMap;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

public class AreaManager : MonoBehaviour
{
    public static AreaManager instance;

    
    [SerializeField] private List<AreaModel> _areas;
    
    [System.Serializable]
    class MoveAreaClass
    {
        public float maxX = 0;
        public float maxZ = 0;
        public float minX = 0;
        public float minZ = 0;
    }
    
    private MoveAreaClass _moveArea = new MoveAreaClass();
    private float _maxX = 0;
    private float _maxZ = 0;
    private float _camMoveDelta = 10f;

    private GlobalMapRegionModule _globalMapRegionModule;

    void Start()
    {
        instance = this;
        _globalMapRegionModule = UnitySharedLogic.Instance.SharedLogic.Get<GlobalMapRegionModule>();
        UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<IslandReachedEvent>(OnIslandReached);
        SetAllRegions();
        CalculateMoveArea();
    }

    private void OnDisable()
    {
        UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<IslandReachedEvent>(OnIslandReached);
    }

    private void SetAllRegions()
    {
        foreach (var area in _areas)
        {
            _globalMapRegionModule.SetRegion(area.AreaName.ToString(), area.AreaEnabled);
            // The flag is read back from the module, so the module's state, not the inspector
            // value, decides whether the area counts as enabled.
            area.AreaEnabled = _globalMapRegionModule.IsRegionActive(area.AreaName.ToString());
        }
    }

    void OnIslandReached(IslandReachedEvent eventData)
    {
        foreach (var area in _areas)
        {
            if (area.NeededLighthouse == eventData.IslandName && !area.AreaEnabled)
            {
                EnableArea(area);
            }
        }
    }

    [ContextMenu("Show Area")]
    public void EnableArea(AreaModel area)
    {
        area.AreaEnabled = true;
        CameraMover.Instance.SetPositionToMove(area.LookPoint);
        StartCoroutine(SmoothChangeMaterial(area));
    }

    IEnumerator SmoothChangeMaterial(AreaModel area)
    {
        var _materialBlend = 1f;
        // Blend drops from 1 by the frame time each frame, taking about one second in all. The
        // last value set may sit slightly above 0, and CalculateMoveArea then sets it to exactly
        // 0.
        while (_materialBlend >= 0f)
        {
            area._regionMaterial.SetFloat("_blend", _materialBlend);
            _materialBlend -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        CalculateMoveArea();
        _globalMapRegionModule.ActivateDeactivateRegion(area.AreaName.ToString(), area.AreaEnabled);
    }

    [ContextMenu("Calculate Area")]
    void CalculateMoveArea()
    {
        // Bounds start at 0 and only grow, so they always include the origin and never shrink. For
        // example, one enabled area with MinX 10 and MaxX 50 gives minX 0 and maxX 50.
        foreach (var area in _areas)
        {
            if (!area.AreaEnabled)
            {
                area._regionMaterial.SetFloat("_blend", 1f);
                continue;
            }
            area._regionMaterial.SetFloat("_blend", 0f);
            if (area.MaxX > _moveArea.maxX)
            {
                _moveArea.maxX = area.MaxX;
            }

            if (area.MinX < _moveArea.minX)
            {
                _moveArea.minX = area.MinX;
            }

            if (area.MaxZ > _moveArea.maxZ)
            {
                _moveArea.maxZ = area.MaxZ;
            }

            if (area.MinZ < _moveArea.minZ)
            {
                _moveArea.minZ = area.MinZ;
            }
        }
    }

    public Vector3 GetClampedVector3(Vector3 position)
    {
        var x = Mathf.Clamp(position.x, _moveArea.minX, _moveArea.maxX);
        var z = Mathf.Clamp(position.z, _moveArea.minZ, _moveArea.maxZ);
        // Height is dropped, so the result always has y = 0.
        return new Vector3(x, 0, z);
    }

    public bool CanMoveCam(Vector3 camPos)
    {
        // The camera may go up to 10 units past the bounds, exclusive: with maxX 50, x must stay
        // below 60.
        var x = camPos.x < (_moveArea.maxX + _camMoveDelta) && camPos.x > (_moveArea.minX - _camMoveDelta);
        var z = camPos.z < (_moveArea.maxZ + _camMoveDelta) && camPos.z > (_moveArea.minZ - _camMoveDelta);

        return x && z;
    }

    private void OnDrawGizmos()
    {
        foreach (var area in _areas)
        {
            Gizmos.DrawSphere(new Vector3(area.MaxX, 0, area.MaxZ), 1f);
            Gizmos.DrawSphere(new Vector3(area.MaxX, 0, area.MinZ), 1f);
            Gizmos.DrawSphere(new Vector3(area.MinX, 0, area.MinZ), 1f);
            Gizmos.DrawSphere(new Vector3(area.MinX, 0, area.MaxZ), 1f);

            Gizmos.DrawSphere(area.LookPoint, 1f);
        }
    }
}
