/*
 * Represents a harvestable island object, such as a tree, that takes a fixed number of extractions
 * before it is removed. SetState loads its chop count, experience, durability cost and renewal
 * flag from the spawn definition and the saved IslandObject. It also decides whether a dead
 * renewable object comes back or whether the GameObject is destroyed. Extract counts down the
 * chops and awards experience on each one. On the last chop it stops any ChopInteraction, saves
 * the object as dead through IslandObjectsModule, reports the finish and hands removal to an
 * IDestoryable or destroys the object outright. _index and _objectHash set in SetState identify
 * the object in every saved record.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Audio;
using Core.Character;
using Core.Interactions.Concrete;
using MiniMap;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

namespace Core.Environments {
public class InteractableIslandObject : MonoBehaviour, IslandGeneration.IIslandObject, IExtractable {
    private MiniMapReceiver _miniMapReceiver;
    private int _index;
    private int _objectHash;

    [SerializeField]
    private int _chopCount = 4;
    [SerializeField]
    private int _durabilityCost = 1;
    [SerializeField]
    private IDestoryable _destoryer;
    private IslandObjectsInteractionResolver _islandObjectsInteractionResolver;
    private ExperienceModule _experienceModule;
    private IslandObjectSoundController _soundController;
    [SerializeField]
    private int _expCount;
    [SerializeField]
    private string _id;
    [SerializeField]
    private bool _isRenewable;
    private Dictionary<string, int> _drop;

    private void Start() {
        _islandObjectsInteractionResolver = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsInteractionResolver>();
        _miniMapReceiver = GetComponent<MiniMapReceiver>();
        _experienceModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>();

        if (_destoryer == null) {
            // A destroyer assigned in the inspector takes precedence, and a component on the same
            // object is only used when none was assigned.
            _destoryer = GetComponent<IDestoryable>();
        }

        _soundController = GetComponent<IslandObjectSoundController>();
    }

    public int GetRemainingChopCount() {
        return _chopCount;
    }

    public void SetState(IslandObjectConfig config, IslandObject objec) {
        var islandPrefabs = Definitions.GetIIslandSpawnable(config.ConfigID) as IslandPrefabs;
        _chopCount = islandPrefabs.ChopCount;
        _expCount = islandPrefabs.ExpForChop;
        _id = config.ConfigID;
        _index = config.ObjectID;
        _objectHash = config.ComputeHash();
        _durabilityCost = islandPrefabs.DurabilityCost;
        _isRenewable = config.IsRenewable;
        // A dead renewable object comes back if the island has no timestamp for this index or if
        // its renew time has passed. RegisterRenew then saves it as alive and the early return
        // keeps the GameObject. If the island info or its timestamp table is missing, the object
        // falls through and is destroyed.
        if (_isRenewable && !objec.IsAlive) {
            var islandInfo = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>().GetIslandInfo(SceneNames.CurrentScene);
            if (islandInfo?.RenewableObjectsTimestamps != null) {
                if (!islandInfo.RenewableObjectsTimestamps.ContainsKey(_index) || CanRenewByTime(islandInfo, config)) {
                    RegisterRenew();
                    return;
                }
            }
        }

        if (!objec.IsAlive) {
            Destroy(gameObject);
        }
    }

    private bool CanRenewByTime(IslandState islandInfo, IslandObjectConfig config) {
        // The renew time has passed once the stored timestamp plus TimeToRenew is at or below the
        // current shared time. For example, 1000 + 300 <= 1300 renews, while a current time of
        // 1299 does not.
        return islandInfo.RenewableObjectsTimestamps[_index] + config.TimeToRenew <= SharedTime.GetTimestamp(true);
    }

    public int GetDurabilityCost() {
        return _durabilityCost;
    }

    private void RegisterRenew() {
        var islandObjectsModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>();
        // Both records use the same index and hash, and only IsAlive differs between RegisterRenew
        // and RegisterDeath. _isRenewable is passed on to the module.
        islandObjectsModule.UpdateObjectInfo(SceneNames.CurrentScene, _index, new IslandObject {Id = _index, IsAlive = true, Hash = _objectHash}, _isRenewable);
    }

    private void RegisterDeath() {
        var islandObjectsModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>();
        islandObjectsModule.UpdateObjectInfo(SceneNames.CurrentScene, _index, new IslandObject {Id = _index, IsAlive = false, Hash = _objectHash}, _isRenewable);
    }

    /// <summary>
    /// OnDisable and OnDestroy both set foamCamera.NeedUpdate, so the flag is raised however the
    /// object leaves the scene.
    /// </summary>
    private void OnDisable() {
        foamCamera.NeedUpdate = true;
    }

    private void OnDestroy() {
        foamCamera.NeedUpdate = true;
    }

    public void Extract() {
        if (_soundController) {
            _soundController.PlaySingle(SoundType.Extract);
        }

        // The count is decremented before it is checked. With the default of 4, calls 1 to 3 award
        // XP and return early. Call 4 awards XP, reaches 0 and runs the removal below.
        _chopCount--;

        if (_chopCount >= 0) {
            _experienceModule.AddXPByReason(_expCount);
        }

        if (_chopCount > 0) {
            return;
        }

        var chopInteraction = GetComponent<ChopInteraction>();
        if (chopInteraction != null) {
            chopInteraction.Stop();
            chopInteraction.OnFinish();
        }

        // Death is saved before the resolver is told about the finish and before the object is
        // removed.
        RegisterDeath();
        var islandObjectsInteractionResolver = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsInteractionResolver>();
        islandObjectsInteractionResolver.OnFinishInteractWith(_id);
        // With a destroyer, such as TreeBreaker's dissolve, the GameObject stays alive for a
        // while, so only the minimap receiver is switched off here.
        if (_destoryer != null) {
            _destoryer.DestroyThis();
            if (_miniMapReceiver != null) {
                _miniMapReceiver.enabled = false;
            }
        } else {
            Destroy(gameObject);
        }
    }

    public bool CanDropBePickuped() {
        return _islandObjectsInteractionResolver.CanBeDropPickupedToInventory(_id);
    }
}
}
