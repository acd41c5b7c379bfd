/*
 * Drives a mob spawned on an island through its whole life and keeps its saved IslandObject in
 * step. SetState restores it from the save in one of three ways: a live mob with stats from its
 * MobsDef, a renewable mob revived once its timer ends, or a corpse placed at its saved
 * coordinates with a loot box. Damage applies armor and sets the AI's reaction. On death it rolls
 * the drop into a new storage, saves the death position and that storage id, and adds a
 * BoxInteraction so the corpse can be looted. Each frame, Update removes the corpse after its
 * storage is emptied and the inventory view is closed, and it pushes the definition's speeds into
 * the AI inputs and animator. OnEnable and OnDisable keep the mob in the shared AbstractMobs
 * collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Audio;
using Core.Character;
using Core.Character.AI;
using Core.Interactions.Concrete;
using DG.Tweening;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using SimpleUI;
using UnityEngine;
using IslandObject = SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject;

namespace Core.Environments {
public class IslandMob : AbstractMob, IslandGeneration.IIslandObject, IDamageable {
    private int _index = 0;
    private string _dropId;
    public float DamageOfMob;
    private int _objectHash;
    /// <summary>
    /// -1 means no loot storage is attached; Update and the saved record both rely on this value.
    /// </summary>
    private int _inventoryId = -1;
    private bool _isRenewable;
    private MobsDef _def;
    private bool _isAlive;
    private Animator _animator;
    private bool _containsSpeedParam;
    private bool _containsAttackSpeedParam;
    private HumanoidInput _humInput;
    private SafetyInput _safeInput;
    private UnSafetyInput _unSafeInput;
    [SerializeField]
    private GameObject[] _simpleMeshes;
    [SerializeField]
    private GameObject[] _outlineMeshes;
    [SerializeField]
    private GameObject _rangedAimPoint;
    /// <summary>
    /// Holds the animator's AttackSpeed value read at start. Update divides this base value by the
    /// definition's AttackSpd.
    /// </summary>
    private float _koeffUnsafety;
    public const string IgnoredTag = "Enemy";
    private float MagicKoeffForSpeed = 20.0f;
    public float Armor;
    public float Health;
    public bool IsDead;

    public override string GetMobID() {
        if (_def == null) {
            return "Undefined";
        }
        return _def.Id;
    }
    
    public override float GetHealth() {
        return Health;
    }

    public bool GetIsAlive() {
        return _isAlive;
    }

    public override bool IsHuman() {
        return _humInput != null;
    }

    /// <summary>
    /// Start runs as a coroutine. It keeps every child collider disabled for the first frame and
    /// re-enables them after one yield.
    /// </summary>
    private IEnumerator Start() {
        _animator = GetComponent<Animator>();
        _humInput = GetComponent<HumanoidInput>();
        _safeInput = GetComponent<SafetyInput>();
        _unSafeInput = GetComponent<UnSafetyInput>();
        if (_unSafeInput) {
            _koeffUnsafety = _animator.GetFloat(AnimatorHashes.AttackSpeed);
        }
        // These flags record whether the animator declares the parameters, so Update only sets
        // values that exist.
        _containsSpeedParam = _animator.parameters.Count(c => c.nameHash == AnimatorHashes.MoveSpeed) > 0;
        _containsAttackSpeedParam = _animator.parameters.Count(c => c.nameHash == AnimatorHashes.AttackSpeed) > 0;
        var colls = GetComponentsInChildren<Collider>();
        foreach (var coll in colls) {
            coll.enabled = false;
        }
        yield return null;
        foreach (var coll in colls) {
            coll.enabled = true;
        }
    }

    /// <summary>
    /// Passing true shows the outline meshes and hides the simple ones, and false does the reverse.
    /// Corpses that still hold loot are shown outlined.
    /// </summary>
    private void SetOutline(bool state) {
        for (var i = 0; i < _simpleMeshes.Length; i++) {
            _simpleMeshes[i].SetActive(!state);
        }
        for (var i = 0; i < _outlineMeshes.Length; i++) {
            _outlineMeshes[i].SetActive(state);
        }
    }

    public void SetState(IslandObjectConfig config, IslandObject objec) {
        if (objec == null) {
            Destroy(gameObject);
            return;
        }
        _def = Definitions.GetIIslandSpawnable(config.ConfigID) as MobsDef;
        _index = config.ObjectID;
        _objectHash = config.ComputeHash();
        _isAlive = objec.IsAlive;
        _dropId = config.DropID;
        _isRenewable = config.IsRenewable;
        // A renewable dead mob is revived only if its storage is empty, a timestamp exists for its
        // index, and timestamp plus TimeToRenew has passed. With no timestamp it stays dead, which
        // is stricter than the island-object rule. A revived mob is saved as alive and then
        // continues as a normal live mob.
        if (_isRenewable && !objec.IsAlive && SingletonMonoBehaviour<UnitySharedLogic>.Instance
            .SharedLogic.Get<StoragesModule>().IsEmpty(objec.InventoryId)) {
            var islandInfo = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>()
                .GetIslandInfo(SceneNames.CurrentScene);
            if (islandInfo?.RenewableObjectsTimestamps != null && islandInfo.RenewableObjectsTimestamps.ContainsKey(_index)
                && islandInfo.RenewableObjectsTimestamps[_index] + config.TimeToRenew <= SharedTime.GetTimestamp(true)) {
                DamageOfMob = _def.DMG;
                Health = _def.HP;
                Armor = 0;
                objec.IsAlive = true;
                _isAlive = true;
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>()
                        .UpdateObjectInfo(SceneNames.CurrentScene, _index, objec, false);
            }
        }

        if (!objec.IsAlive) {
            IsDead = true;
            // A dead mob reappears as a lootable corpse only if its saved inventory id is 2 or
            // more and that storage still exists. Otherwise the GameObject is destroyed.
            if (objec.InventoryId >= 2 && SingletonMonoBehaviour<UnitySharedLogic>.Instance
                .SharedLogic.Get<StoragesModule>().Contains(objec.InventoryId)) {
                gameObject.transform.position = objec.DieCoords.ToVector3();
                _inventoryId = objec.InventoryId;
                CreateBoxContainer();
                GetComponent<IDieController>().Die();
                SetOutline(true);
            } else {
                Destroy(gameObject);
            }
            // Dead mobs have their sound controller disabled whether they became a corpse or were
            // destroyed.
            UpdateSoundControllerStartState();
            return;
        }
        DamageOfMob = _def.DMG;
        Health = _def.HP;
        Armor = 0;
    }

    private void UpdateSoundControllerStartState() {
        if (IsDead) {
            var soundController = GetComponent<IslandObjectSoundController>();
            if (soundController != null) {
                soundController.enabled = false;
            }
        }
    }

    public void Damage(float value, GameObject sender) {
        // Damage from senders tagged Enemy is ignored.
        if (sender.CompareTag(IgnoredTag)) {
            return;
        }
        // Armor is treated as a fraction of the hit. For example, Armor 0.25 turns 40 damage into
        // 30. Health is clamped so it never drops below 0.
        value -= Armor * value;
        var deltaDamage = value;
        Health = Mathf.Clamp(Health - value, 0, float.MaxValue);

        // Only the first input present reacts. A humanoid becomes aggressive, an unsafe mob
        // becomes aggressive, and a safe mob flees.
        if (!IsDead) {
            if (_humInput) {
                _humInput.SetAgression(true);
            } else if (_unSafeInput) {
                _unSafeInput.SetAgressive(true);
            } else if (_safeInput) {
                _safeInput.SetFleed(true);
            }
        }

        // The damage popup shows the mob as hostile when its definition deals damage and as
        // neutral otherwise.
        DamageShower.Notify(GameLocalization.Localize(_def.GetNameKey()), Health, _def.HP, deltaDamage, _def.DMG > 0 ? EnemyType.hostile : EnemyType.neutral);
        // The IsDead check makes the death handling below run once, even if more hits arrive at 0
        // health.
        if (Health <= 0 && !IsDead) {
            var humInput = GetComponent<HumanoidInput>();
            if (humInput != null) {
                humInput.SetDeadState();
            }
            IsDead = true;
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Kill, _def.Id, 1);
            var controller = GetComponent<IDieController>();
            if (_def == null) {
                controller.DieWithDestroy(3f);
            } else {
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>().AddXPByReason(_def.exp);
                var dropResult = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<DropModule>().GetDrop(_dropId);
                // With an empty drop, no storage is created. The body is removed after 30 seconds
                // and saved with InventoryId -1, so it will not come back as a corpse.
                if (dropResult.Items.Count <= 0) {
                    SetOutline(false);
                    controller.DieWithDestroy(30);
                    SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>()
                        .UpdateObjectInfo(SceneNames.CurrentScene, _index,
                            new IslandObject {Id = _index, InventoryId = -1, IsAlive = false, Hash = _objectHash}, 
                            _isRenewable);
                    return;
                }
                var storagesModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>();
                // The storage gets the mob's slot count and holds every dropped item, each added
                // with its durability multiplier.
                _inventoryId = storagesModule.RegisterStorage(_def.Slots);
                for (var i = 0; i < dropResult.Items.Count; i++) {
                    storagesModule.Add(_inventoryId,
                        dropResult.Items[i].ID,
                        dropResult.Items[i].Count,
                        0,
                        dropResult.Items[i].DurabilityMult);
                }

                _isAlive = false;
                // The death position and storage id are saved so SetState can rebuild the corpse
                // on a later load.
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>()
                    .UpdateObjectInfo(SceneNames.CurrentScene, _index,
                        new IslandObject {
                            DieCoords = SharedVector3.FromVector(transform.position), 
                            Id = _index, InventoryId = _inventoryId, IsAlive = _isAlive, 
                            Hash = _objectHash}, _isRenewable);
                CreateBoxContainer();
                controller.Die();
                Anal.AnalManager.MobDie(SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene, _def?.Id);
                SetOutline(true);
            }
        }
    }

    public override bool CanBeDamaged() {
        return !IsDead;
    }
    
    public override Transform GetRangedAimPoint() {
        return _rangedAimPoint.transform;
    }

    private void Update() {
        // Corpse cleanup runs only while a loot storage exists, and it needs the storage to be
        // empty and the inventory view to be closed or missing. It then unregisters the storage,
        // saves InventoryId -1 and disables looting. The body is removed after 30 seconds, or at
        // once if there is no die controller, and disabling this component stops Update.
        if (!_isAlive) {
            if (_inventoryId == -1) {
                return;
            }
            var storagesModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>();
            if (storagesModule.IsEmpty(_inventoryId)) {
                var inventoryView = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<SimpleUI.Inventory.InventoryView>();
                if (inventoryView == null || !inventoryView.gameObject.activeInHierarchy) {
                    storagesModule.UnRegisterStorage(_inventoryId);
                    
                    Debug.Log(storagesModule.Contains(_inventoryId));
                    Debug.Log($"set storage to -1 for {_index}");
                    _inventoryId = -1;
                    SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>()
                        .UpdateObjectInfo(SceneNames.CurrentScene, _index, 
                            new IslandObject {Id = _index, InventoryId = _inventoryId, IsAlive = false, Hash = _objectHash}, false);
                    gameObject.GetComponent<BoxInteraction>().enabled = false;
                    var dieController = GetComponent<IDieController>();
                    if (dieController != null) {
                        SetOutline(false);
                        dieController.DieWithDestroy(30f);
                    } else {
                        Destroy(gameObject);
                    }
                    enabled = false;
                }
            }
        }
        
        if (_def == null) {
            return;
        }
        // When the animator has the AttackSpeed parameter, the assignment further down runs later
        // in the same frame and replaces the value set for unsafe inputs.
        if (_containsSpeedParam) {
            if (_humInput != null) {
                _humInput.SetSpeeds(_def.WalkSpeedKoeff, _def.MoveSpeedKoeff);
            }
            if (_safeInput != null) {
                _safeInput.SetSpeeds(_def.WalkSpeedKoeff, _def.MoveSpeedKoeff);
            }
            if (_unSafeInput != null) {
                _animator.SetFloat(AnimatorHashes.AttackSpeed, _koeffUnsafety / _def.AttackSpd);
                _unSafeInput.SetSpeeds(_def.WalkSpeedKoeff, _def.MoveSpeedKoeff);
                _unSafeInput.SetDamage(_def.DMG);
            }
        }

        if (_containsAttackSpeedParam) {
            // The animator's attack speed is the inverse of the definition's AttackSpd. For
            // example, an AttackSpd of 2 plays attacks at 0.5.
            _animator.SetFloat(AnimatorHashes.AttackSpeed, 1 / _def.AttackSpd);
        }
    }

    /// <summary>
    /// Humanoids use their own rule. Safe mobs can take a critical hit only while not fleeing,
    /// unsafe mobs only while not aggressive, and mobs with no input never can.
    /// </summary>
    public bool CanBeCritical() {
        if (_humInput != null) {
            return _humInput.GetCanCrititcal(); 
        }
        if (_safeInput != null) {
            return !_safeInput.GetFleed();
        }
        return _unSafeInput != null && !_unSafeInput.GetIsAgressive();
    }

    /// <summary>
    /// Mobs with only a safe input never count as aggressive.
    /// </summary>
    public override bool IsAgressive() {
        if (_humInput != null) {
            return _humInput.GetIsAgressive();
        }
        return _unSafeInput != null && _unSafeInput.GetIsAgressive();
    }

    private void CreateBoxContainer() {
        // The corpse is made lootable by adding a box interaction bound to the drop storage and
        // named with the mob's name key.
        var box = gameObject.AddComponent<BoxInteraction>();
        box.FurnitureType = FurnitureType.box;
        box.Id = _inventoryId;
        box._boxNameKey = _def.GetNameKey();
    }

    private void OnEnable() {
        AbstractMobs.Add(this);
    }

    private void OnDisable() {
        AbstractMobs.Remove(this);
    }
}
}
