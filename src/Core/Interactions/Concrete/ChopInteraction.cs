/*
 * Drives chopping or harvesting of an object while the player holds Interact. CanChop checks the
 * player owns a suitable tool: either RequiredTool, or any tool of ToolType at MinToolTier or
 * above, held in the inventory, equipped, or in the fast slot. Run starts the Choping coroutine
 * once. It equips that tool, walks the player toward LookAtTarget through the equip and use
 * animations, and keeps attack input on until Interact is released, the target is lost or the tool
 * is unequipped. Stop restores the previous equipment, targeting and look state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Character;
using Core.Character.FirstPersonHands;
using Core.Character.InputSpace;
using Core.Weapons;
using CustomInput;
using JM.LinqFaster;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Interactions.Concrete
{
    public class ChopInteraction : AbstractInteraction
    {
        /// <summary>
        /// Static and starts as an empty lambda, so OnFinish can invoke it without a null check.
        /// </summary>
        public static Action OnTutorChop = () => { };
        public Transform LookAtTarget;
        public float ChopDistance = 1.5f;
        
        private FPTargetFinder _playerTargetFinder;

        /// <summary>
        /// Shared by all instances and filled from definitions by the first Awake.
        /// </summary>
        private static List<ToolsGameItem> _toolsList;

        public string RequiredTool;
        public ToolTypes ToolType;
        public int MinToolTier;

        private StoragesModule _storagesModule => UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
        private PlayerInventoryModule _playerInventoryModule => UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
        private EquipmentModule _equipmentModule => UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();

        private IEnumerator _choping;
        /// <summary>
        /// Set when the interactor loses this target, checked by the hold loop, and reset in Stop.
        /// </summary>
        private bool _stopping;

        private FPCharacterAttacker _attacker;
        private FirstPersonControl _firstPersonControl;

        private int _itemIndx;

        private bool _isEquiped;
        private bool _equipedFromFastSlot;

        private AbstractTool _tool;
        private GameObject _interactor;
        public bool IsConreteTool;
        private void Awake()
        {
            if (_toolsList == null)
            {
                _toolsList = Definitions.GetAll<ToolsGameItem>();
            }
        }

        private bool PlayerHasTool(string toolID)
        {
            // A tool counts as owned if it is in the inventory, equipped, or in the fast slot.
            return _playerInventoryModule.Count(toolID) > 0 || _equipmentModule.IsWeaponEquiped(toolID) || _equipmentModule.IsWeaponInFastSlot(toolID);
        }
        

        /// <summary>
        /// With isSilence true the check runs without posting the missing-tool notification.
        /// </summary>
        public bool CanChop(bool isSilence)
        {
            if (IsConreteTool)
            {
                if(!PlayerHasTool(RequiredTool))
                {
                    if (!isSilence)
                    {
                        var needTool = Definitions.Get<GameItem>(RequiredTool);
                        HUDView.Notify(GameLocalization.Localize("no_have_tool") + " " + GameLocalization.Localize(needTool.GetNameKey()), needTool.LoadIcon());
                    }
                    return false;
                }
                return true;
            }
            for (var i = 0; i < _toolsList.Count; i++)
            {
                var tool = _toolsList[i];
                // Any tool of the right type at MinToolTier or above is enough; tier 2 and tier 3
                // axes both pass MinToolTier 2.
                if (_toolsList[i].ToolType == ToolType && tool.Tier >= MinToolTier && PlayerHasTool(_toolsList[i].Id))
                {
                    return true;
                }
            }
            ToolsGameItem toolToNotify = null;
            // Picks the first tool meeting type and tier to name in the notice; if none meets
            // them, the loop ends holding the last list entry.
            for (var i = 0; i < _toolsList.Count; i++)
            {
                toolToNotify = _toolsList[i];
                if (toolToNotify.ToolType == ToolType && toolToNotify.Tier >= MinToolTier)
                {
                    break;
                }
            }
            if (!isSilence)
            {
                HUDView.Notify(GameLocalization.Localize("no_have_tool") + " " + GameLocalization.Localize(toolToNotify.GetNameKey()), toolToNotify.LoadIcon());
            }
            return false;
        }

        public override void Run(GameObject interactor)
        {
            if (CanChop(false))
            {
                // Only one Choping coroutine runs at a time; a Run while one is active does
                // nothing.
                if (_choping == null)
                {
                    _interactor = interactor;
                    _attacker = interactor.GetComponent<FPCharacterAttacker>();

                    _firstPersonControl = interactor.GetComponent<FirstPersonControl>();
                    _firstPersonControl.SetMoveStyleRun();
                    _choping = Choping();

                    StartCoroutine(_choping);
                    // Losing the interaction target sets _stopping, which ends the hold loop; Stop
                    // removes this listener.
                    _interactor.GetComponent<InteractionDetector>().OnInterectionLost.AddListener(StopInteraction);
                }
            }
        }

        private void StopInteraction(IInteractiveObject interactveObject)
        {
            _stopping = true;
        }
        private IEnumerator Choping()
        {
            var anim = _interactor.GetComponent<Animator>();

            string neededTool = null;
            if (IsConreteTool)
            {
                neededTool = RequiredTool;
            }
            else
            {
                // There is no break, so the last qualifying tool in the list wins: with owned tier
                // 1 and tier 2 axes listed in that order, tier 2 is used.
                for (var i = 0; i < _toolsList.Count; i++)
                {
                    var tool = _toolsList[i];
                    if (_toolsList[i].ToolType == ToolType && tool.Tier >= MinToolTier && PlayerHasTool(_toolsList[i].Id))
                    {
                        neededTool = _toolsList[i].Id;
                    }
                }
            }
            if (neededTool == null)
            {
                throw new Exception("try to start choping without needed item");
            }
            // Remembers how the tool was held so Stop can put it back; _itemIndx is -1 when the
            // tool is not in the inventory.
            _isEquiped = _equipmentModule.IsWeaponEquiped(neededTool);
            _equipedFromFastSlot = _equipmentModule.IsWeaponInFastSlot(neededTool);
            _itemIndx = _playerInventoryModule.GetIndexOf(neededTool);
            if (_itemIndx == -1 && !_isEquiped && !_equipedFromFastSlot)
            {
                yield break;
            }

            if (_playerTargetFinder == null)
            {
                _playerTargetFinder = _interactor.GetComponent<FPTargetFinder>();
            }
            // Disabled so the player's target stays on this object while chopping.
            _playerTargetFinder.enabled = false;

            if (_firstPersonControl == null)
            {
                _firstPersonControl = _interactor.GetComponent<FirstPersonControl>();
            }
            _firstPersonControl.SetLookAtTarget(LookAtTarget);
            // Equips from the fast slot, or from inventory slot _itemIndx, only if the tool is not
            // already in hand.
            if (!_isEquiped)
            {
                if (_equipedFromFastSlot)
                {
                    _equipmentModule.UseFastUsageSlot();
                }
                else
                {
                    _equipmentModule.EquipWeapon(0, _itemIndx);
                }
            }

            // Two frames let the equip start its Changing animation before the wait below checks
            // for it.
            yield return null;
            yield return null;

            // IsCurrentAnimTag also counts the state being transitioned into, so the wait holds
            // across blends. While farther than ChopDistance the player moves forward 3 units a
            // second; distances are compared squared, so 1.5 becomes 2.25.
            while (IsCurrentAnimTag(anim, 0, "Changing"))
            {
                if (Vector3.SqrMagnitude(LookAtTarget.position - _firstPersonControl.transform.position) > ChopDistance * ChopDistance)
                {
                    _firstPersonControl.transform.position += _firstPersonControl.transform.forward * 3f * Time.deltaTime;
                }
                yield return null;
            }

            _attacker.SetUseInputs(true);
            yield return null;
            yield return null;

            while (IsCurrentAnimTag(anim, 0, "Using"))
            {
                if (Vector3.SqrMagnitude(LookAtTarget.position - _firstPersonControl.transform.position) > ChopDistance * ChopDistance)
                {
                    _firstPersonControl.transform.position += _firstPersonControl.transform.forward * 3f * Time.deltaTime;
                }
                yield return null;
            }

            // The hold loop re-enables use input every frame and creeps forward at 1 unit a second
            // while out of range.
            while (CustomButton.AllButtons["Interact"].GetButton() && !_stopping && _equipmentModule.IsWeaponEquiped(neededTool))
            {
                _attacker.SetUseInputs(true);
                if (Vector3.SqrMagnitude(LookAtTarget.position - _firstPersonControl.transform.position) > ChopDistance * ChopDistance)
                {
                    _firstPersonControl.transform.position += _firstPersonControl.transform.forward * 1f * Time.deltaTime;
                }
                yield return null;
            }

            // Cleared before Stop so a later Run can start a new coroutine.
            _choping = null;
            Stop();
        }

        private bool IsCurrentAnimTag(Animator anim, int layer, string tag)
        {
            return anim.GetCurrentAnimatorStateInfo(layer).IsTag(tag) || anim.GetNextAnimatorStateInfo(layer).IsTag(tag);
        }

        public void Stop()
        {
            // No attacker means chopping never started or was already stopped, so repeated calls
            // return here.
            if (_attacker == null)
            {
                return;
            }
            _attacker.SetUseInputs(false);

            // Undoes the equip from Choping. It toggles the fast slot back, or calls EquipWeapon
            // on the same slot only while that slot is empty or holds exactly a ToolsGameItem;
            // subclasses fail the exact type test.
            if (!_isEquiped)
            {
                if (_equipedFromFastSlot)
                {
                    _equipmentModule.UseFastUsageSlot();
                }
                else
                {
                    var itemInHand = _storagesModule.GetById(0).GetAt(_itemIndx);
                    if (itemInHand.IsEmpty() || Definitions.Get<GameItem>(itemInHand.ItemId).GetType() == typeof(ToolsGameItem))
                    {
                        _equipmentModule.EquipWeapon(0, _itemIndx);
                    }
                }
            }

            if(_interactor != null)
                _interactor.GetComponent<InteractionDetector>().OnInterectionLost.RemoveListener(StopInteraction);

            if (_firstPersonControl != null)
            {
                _firstPersonControl.SetLookAtTarget(null);
            }
            // Targeting stays off while the control type is AutoHarvester.
            if (_playerTargetFinder != null && (_firstPersonControl.CurrentControlType != FirstPersonControl.ControlType.AutoHarvester))
                _playerTargetFinder.enabled = true;

            _attacker = null;
            _stopping = false;

        }
        public bool IsChopping()
        {
            return _choping != null;
        }

        private void OnDestroy()
        {
        }

        public void OnFinish()
        {
            OnTutorChop.Invoke();
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            // Kept in the shared AutoHarvestObject list only while enabled; OnDisable removes it.
            AutoHarvestObject.Interactions.Add(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            AutoHarvestObject.Interactions.Remove(this);
        }
    }
}
