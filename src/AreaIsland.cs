/*
 * Represents an island on the global map, deciding whether it can be travelled to and placing a
 * map icon for it. SetIsland must run first: it fetches the region module that CanTravel reads and
 * subscribes to region updates, each of which rebuilds the icon. An inactive island unsubscribes
 * and hides its model instead. OnEnable fills two static lookups between island Ids and scene
 * names that all instances share.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.GlobalMap;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

public class AreaIsland : MonoBehaviour
{
    /// <summary>
    /// Despite its name, this map is keyed by island Id with the scene name as value;
    /// IslandNamesToSceneMap holds the reverse.
    /// </summary>
    public static Dictionary<string, string> SceneNamesToIslandMap;
    public static Dictionary<string, string> IslandNamesToSceneMap;

    [SerializeField] private Vector3 _onIslandIconOffsetPos = new Vector3(0, 0, 0);

    [SerializeField] private GlobalMapRegionModule.Areas _region;
    [SerializeField] private GameObject _onIslandIcon;
    [SerializeField] private Transform _swimToPoint;

    public string nameKey;
    public bool IsRandomIsland;
    public Vector3 _onIslandIconOffset = new Vector3(0, 5, 0);
    public GameObject _islandModel;
    private GlobalMapRegionModule _globalMapRegionModule;
    private GameObject _currentOnIslandIcon;

    private IslandObjectsModule _islandObjectsModule;

    public Vector3 GetSwimToPoint()
    {
        if (_swimToPoint != null)
        {
            return _swimToPoint.position;
        }

        return transform.position;
    }

    public void SetIsland(bool active)
    {
        _globalMapRegionModule = UnitySharedLogic.Instance.SharedLogic.Get<GlobalMapRegionModule>();
        UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<RegionUpdateEvent>(RegionUpdateHandler);
        if (active)
        {
            SetIslandIcon();
        }
        else
        {
            DisableIsland();
        }
    }

    private void DisableIsland()
    {
        UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<RegionUpdateEvent>(RegionUpdateHandler);
        _islandModel.SetActive(false);
    }

    public bool CanTravel()
    {
        // Throws if SetIsland has not run, since the region module is fetched only there.
        return _globalMapRegionModule.IsRegionActive(_region.ToString()) && _islandModel.activeInHierarchy;
    }

    /// <summary>
    /// Replaces any existing icon without checking CanTravel and passes true as the third argument,
    /// where SetIslandIcon passes false.
    /// </summary>
    public void SetTimerIcon()
    {
        if (_currentOnIslandIcon != null)
        {
            Destroy(_currentOnIslandIcon);
        }

        _currentOnIslandIcon =
            Instantiate(_onIslandIcon, GlobalMapUI.Instance.GetOnMapUiTransform(),
                false);
        // As the first sibling, the icon is drawn behind the other children of the map UI
        // container.
        _currentOnIslandIcon.transform.SetAsFirstSibling();
        _currentOnIslandIcon.GetComponent<IIslandIcon>().SetIslandIcon(transform,
            TravelManager.instance.GetIslandConfig(nameKey).Difficult, true, this, _onIslandIconOffsetPos);
    }

    private void RegionUpdateHandler(RegionUpdateEvent eventData)
    {
        SetIslandIcon();
    }

    private void SetIslandIcon()
    {
        if (CanTravel())
        {
            if (_currentOnIslandIcon != null)
            {
                Destroy(_currentOnIslandIcon);
            }

            _currentOnIslandIcon =
                Instantiate(_onIslandIcon, GlobalMapUI.Instance.GetOnMapUiTransform(),
                    false);
            _currentOnIslandIcon.transform.SetAsFirstSibling();

            _currentOnIslandIcon.GetComponent<IIslandIcon>().SetIslandIcon(transform,
                TravelManager.instance.GetIslandConfig(nameKey).Difficult, false, this, _onIslandIconOffsetPos);
        }
    }

    private void OnEnable()
    {
        // The maps are built once for all instances; later enables reuse them.
        if (SceneNamesToIslandMap == null || IslandNamesToSceneMap == null)
        {
            SceneNamesToIslandMap = new Dictionary<string, string>();
            IslandNamesToSceneMap = new Dictionary<string, string>();
            var definitionsAll = Definitions.GetAll<Island>();
            foreach (var island in definitionsAll)
            {
                // Definitions whose scene is UnderConstr are left out of both maps.
                if (island.SceneName == "UnderConstr")
                {
                    continue;
                }

                // Add throws if two definitions share an Id or a scene name.
                SceneNamesToIslandMap.Add(island.Id, island.SceneName);
                IslandNamesToSceneMap.Add(island.SceneName, island.Id);
            }
        }
    }

    /// <summary>
    /// Editor menu action that wraps this object. A new parent with the same name and position gets
    /// an AreaIsland with this nameKey, a 5x2x5 box collider and this object as its model. This
    /// object is then renamed with a _model suffix and loses its collider and its AreaIsland.
    /// </summary>
    [ContextMenu("BLAH")]
    void DoSomeStuff()
    {
        if (nameKey == string.Empty)
            return;
        
        var box = new GameObject() {name = this.name};
        this.transform.tag = this.tag;
        box.transform.position = this.transform.position;
        box.AddComponent<AreaIsland>();
        box.AddComponent<BoxCollider>().size = new Vector3(5, 2, 5);
        box.GetComponent<AreaIsland>().nameKey = nameKey;
        box.GetComponent<AreaIsland>()._islandModel = this.gameObject;
            this.name+="_model";
        this.transform.SetParent(box.transform);
        DestroyImmediate(GetComponent<Collider>());
        DestroyImmediate(GetComponent<AreaIsland>());
        
        
    }
}
