/*
 * Plays for the player while enabled. It walks the character by A* pathfinding to the nearest
 * harvestable pickup or choppable object, or to an aggressive target within reach, and turns the
 * view toward it. It then triggers an attack, a pickup or chopping. Enabling it switches
 * FirstPersonControl to auto-harvest mode, hands movement from the CharacterController to AIPath,
 * and creates two helper transforms for looking and moving; disabling restores player control and
 * destroys them. It turns itself off when the player crouches or moves by hand, or when nothing is
 * left to harvest.
 */
using System.Collections.Generic;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Character.AI;
using Core.Character.FirstPersonHands;
using Core.Environments;
using Core.Interactions.Concrete;
using Core.Weapons;
using Pathfinding;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Character.InputSpace
{
    public class PlayerAutoHarvester : MonoBehaviour
    {
        /// <summary>
        /// Compared with squared distances in Update, so 36 means a reach of 6 units; it is used in
        /// place of weapon range when CrosshairType casts to 0.
        /// </summary>
        [SerializeField]
        private float _aggrDistance = 36;
        [SerializeField]
        private Vector3 _humanoidLookAtOffset = Vector3.up * 1.5f;
        [SerializeField]
        private Vector3 _unsafetyLookAtOffset = Vector3.zero;
        private float _currentMoveSpeed;
        private PlayerInventoryModule _playerInventoryModule => SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<PlayerInventoryModule>();

        private EquipmentModule _equipmentModule;
        private AIPath _aiPath;
        private AIDestinationSetter _destinationSetter;
        private Animator _anim;
        private CharacterController _charContr;

        private FirstPersonControl _firstPersonControl;
        private FPTargetFinder _targetFinder; 
        
        private FPCharacterAttacker _characterAttacker;
        private Transform _lookAtTransform;
        private Transform _moveToTransform;

        private void Awake()
        {
            _equipmentModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic
                .Get<EquipmentModule>();
            // Searches children including inactive ones, so components on disabled objects are
            // found too.
            _targetFinder = GetComponentInChildren<FPTargetFinder>(true);
            _firstPersonControl = GetComponentInChildren<FirstPersonControl>(true);
            _characterAttacker = GetComponentInChildren<FPCharacterAttacker>(true);
            _aiPath = GetComponentInChildren<AIPath>(true);
            _destinationSetter = GetComponentInChildren<AIDestinationSetter>(true);
            _anim = GetComponentInChildren<Animator>(true);
            _charContr = GetComponentInChildren<CharacterController>(true);
        }

        private void OnEnable()
        {
            // The "AutoHarvesterAI" counter starts at 0. The first enable sets it to 1, the second
            // to 2, and the third goes through Diamon_Free, whose callback resets it to 0. So
            // every third enable takes this branch.
            if (PlayerPrefs.GetInt("AutoHarvesterAI") >= 2)
            {
                Singleton<UnityCallSDK>.Instance.Diamon_Free(() =>
                {
                    // The callback may run later, so auto mode starts only if this component still
                    // exists and is active; the counter is reset either way.
                    if (this != null && isActiveAndEnabled)
                        AIFindGameObject();
                    PlayerPrefs.SetInt("AutoHarvesterAI", 0);
                });
            }
            else
            {
                int count = PlayerPrefs.GetInt("AutoHarvesterAI");
                // IsOpenADClick is set to 1 and read straight back, so timeDone is set to true
                // here.
                PlayerPrefs.SetInt("IsOpenADClick", 1);
                Singleton<UnityCallSDK>.Instance.timeDone = PlayerPrefs.GetInt("IsOpenADClick") == 1;
                PlayerPrefs.SetInt("AutoHarvesterAI", ++count);
                AIFindGameObject();
            }
        }

        /// <summary>
        /// Starts auto mode: run style, auto-harvest control type, target finder and
        /// CharacterController off, and AIPath heading for _moveToTransform, whose position Update
        /// sets each frame. The start is reported with the player level and scene.
        /// </summary>
        private void AIFindGameObject()
        {
            _firstPersonControl.SetMoveStyleRun();
            _firstPersonControl.SetControlType(FirstPersonControl.ControlType.AutoHarvester);
            _targetFinder.enabled = false;
            _charContr.enabled = false;

            _lookAtTransform = new GameObject("LookAtTransAuto").transform;
            _moveToTransform = new GameObject("MoveToTransform").transform;

            _aiPath.enabled = true;
            _destinationSetter.enabled = true;
            _destinationSetter.target = _moveToTransform;
            AnalManager.OnAutoHarvest(true, SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
        }

        /// <summary>
        /// Undoes AIFindGameObject even if the Diamon_Free callback never ran it, which is why the
        /// helper transforms are null-checked. Releasing Interact ends the press held during
        /// chopping.
        /// </summary>
        private void OnDisable()
        {
            CustomInput.CustomButton.AllButtons["Interact"].Release();
            _targetFinder.enabled = true;
            _charContr.enabled = true;
            _aiPath.enabled = false;
            _destinationSetter.enabled = false;
            _destinationSetter.target = null;
            _firstPersonControl.SetLookAtTarget(null);
            _firstPersonControl.SetControlType(FirstPersonControl.ControlType.Player);
 
            if (_lookAtTransform != null)
                Destroy(_lookAtTransform.gameObject);
            if (_moveToTransform != null)
                Destroy(_moveToTransform.gameObject);
            AnalManager.OnAutoHarvest(false, SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
        }

        private void Update()
        {
            // A crouch or any movement axis above 0.1 cancels auto mode at once; setting enabled
            // to false runs OnDisable.
            if(_firstPersonControl.CurrentMoveStyle == FirstPersonControl.MoveStyle.Crouch
               || Mathf.Abs(CustomInput.CustomAxis.AllAxis["Horizontal"].GetAxisValue()) > 0.1f
               || Mathf.Abs(CustomInput.CustomAxis.AllAxis["Vertical"].GetAxisValue()) > 0.1f )
            {
                enabled = false;
                return;
            }
            // The helper transforms don't exist until AIFindGameObject has run, so nothing is done
            // before then.
            if (_lookAtTransform == null || _moveToTransform == null)
                return;
            // The path speed follows the speed FirstPersonControl currently reports, and the
            // animator gets the equipment attack speed.
            _anim.SetFloat(AnimatorHashes.AttackSpeed, _equipmentModule.GetAttackSpeedStat());
            _currentMoveSpeed = _firstPersonControl.GetResultSpeed();
            _aiPath.maxSpeed = _currentMoveSpeed;
            float sqrDist = float.MaxValue;

            PickupInteraction nearestPickupInteraction = null;
            ChopInteraction nearestChopInteraction = null;
            bool playerInventoryHaveSpace = true;
            ChopInteraction choppingChopInteraction = null;

            // First pass: finds the nearest harvestable by squared distance. Only pickups and
            // chops count, and objects that can't go into the inventory or chops rejected by
            // CanChop(true) are skipped. The winner sets the look point to its position and the
            // move point to the nearest pathfinding node position.
            for(int i = 0; i < AutoHarvestObject.Interactions.Count; i++)
            {
                PickupInteraction pickup = AutoHarvestObject.Interactions[i] as PickupInteraction;
                ChopInteraction chop = AutoHarvestObject.Interactions[i] as ChopInteraction;
                if (pickup == null && chop == null)
                    continue;
                // Remembers the last chop in the list, whether or not it passes the later checks,
                // for the no-harvest case below.
                if (chop != null)
                    choppingChopInteraction = chop;
                // Overwritten for each candidate, so after the loop it reflects the last pickup or
                // chop checked, or stays true if there was none.
                playerInventoryHaveSpace = AutoHarvestObject.Interactions[i].CanBeDroppedInInventory();
                if (playerInventoryHaveSpace == false)
                    continue;
                if (chop != null)
                {
                    if (chop.CanChop(true) == false)
                        continue;
                }

                Vector3 position = AutoHarvestObject.Interactions[i].transform.position;
                float sqrMag = Vector3.SqrMagnitude(transform.position - position);
                if (sqrMag < sqrDist)
                {
                    sqrDist = sqrMag;
                    _lookAtTransform.position = position;
                    _moveToTransform.position = AstarPath.active.GetNearest(position).position;
                    nearestPickupInteraction = pickup;
                    nearestChopInteraction = chop;
                }
            }
            
            float minSqrDist = float.MaxValue;
            Transform mobTransform = null;

            // Second pass: finds the nearest aggressive auto-harvest input within reach. It
            // overrides the look and move points from the first pass.
            for (int i = 0; i < AutoHarvestObject.Inputs.Count; i++)
            {
                IAutoHarvestInput autoHarvestInput = AutoHarvestObject.Inputs[i];
                if (autoHarvestInput.GetIsAgressive() == false)
                    continue;
                Vector3 position = AutoHarvestObject.Inputs[i].GetSelfTransform().position;
                float sqrMag = Vector3.SqrMagnitude(transform.position - position);
                ToolsGameItem item = _equipmentModule.GetWeaponInfo();
                // Reach is a squared distance: _aggrDistance when CrosshairType casts to 0,
                // otherwise the weapon Range squared, so Range 5 gives 25.
                float itemRange = (int) item.CrosshairType == 0 ? _aggrDistance : item.Range * item.Range;
                if (sqrMag>= minSqrDist || sqrMag>= itemRange)
                    continue;
                minSqrDist = sqrMag;
                // UnSafetyInput targets use _unsafetyLookAtOffset; every other input uses the
                // humanoid offset, 1.5 units up by default.
                _lookAtTransform.position = autoHarvestInput is UnSafetyInput
                    ? position + _unsafetyLookAtOffset
                    : position + _humanoidLookAtOffset;
                _moveToTransform.position = AstarPath.active.GetNearest(position).position;
                mobTransform = AutoHarvestObject.Inputs[i].GetSelfTransform();
            }

            // Movement is allowed by default and one branch below may stop it. A target from the
            // second pass takes priority, then a pickup, then a chop.
            _aiPath.canMove = true;
            if (mobTransform != null)
            {
                float sqrMag = Vector3.SqrMagnitude(mobTransform.position - transform.position);
                ToolsGameItem item = _equipmentModule.GetWeaponInfo();
                // Within weapon range the attack input is set. A ranged weapon attacks only when
                // RangedWeapon.CanHit, and the character keeps walking while it can't.
                if (sqrMag <= item.Range * item.Range)
                {
                    bool canAttack = true;
                    if (item.CrosshairType == CrosshairType.Ranged)
                        canAttack = GetComponentInChildren<RangedWeapon>().CanHit;
                    _aiPath.canMove = !canAttack;
                    _characterAttacker.SetAttackInputs(canAttack);
                }
            }
            else if (nearestPickupInteraction != null)
            {
                float sqrMag = Vector3.SqrMagnitude(nearestPickupInteraction.transform.position - transform.position);
                // Within 2.5 units (6.25 squared) the character stops and runs the pickup.
                if (sqrMag <= 2.5f * 2.5f)
                {
                    _aiPath.canMove = false;
                    nearestPickupInteraction.Run(gameObject);
                }
            }
            else if (nearestChopInteraction != null && nearestChopInteraction.CanChop(true))
            {
                float sqrMag = Vector3.SqrMagnitude(nearestChopInteraction.transform.position - transform.position);
                if (sqrMag <= 2.5f * 2.5f)
                {
                    _aiPath.canMove = false;
                    nearestChopInteraction.Run(gameObject);
                    // Interact stays pressed while chopping until OnDisable releases it. The look
                    // point moves to the chop's LookAtTarget when it has one.
                    CustomInput.CustomButton.AllButtons["Interact"].Press();
                    if (nearestChopInteraction.LookAtTarget != null)
                        _lookAtTransform.position = nearestChopInteraction.LookAtTarget.position;
                }
            }
            else if(nearestChopInteraction!= null && nearestChopInteraction.CanChop(true) == false)
                return;

            // This check also runs when a target was found in the second pass, so once no pickup
            // or chop is left the harvester turns off. The message depends on
            // playerInventoryHaveSpace; when there is space, CanChop(false) is also called on the
            // remembered chop.
            if (nearestPickupInteraction == null && nearestChopInteraction == null)
            {
		        if(playerInventoryHaveSpace)
		        {
                 	HUDView.Notify(GameLocalization.Localize("no_more_harvest"));
                    if(choppingChopInteraction != null)
                        choppingChopInteraction.CanChop(false);
		        } else {
                 	HUDView.Notify(GameLocalization.Localize("full_inventory_key"));
		        }
                enabled = false;
                return;
            }

            // Hands the look transform to FirstPersonControl each frame so the view follows the
            // current point.
            LookAtTarget(_lookAtTransform.position);
        }


        /// <summary>
        /// Returns the nearest mob reporting IsAgressive by straight-line distance, or null when
        /// there is none; on equal distance the later mob in the list wins.
        /// </summary>
        private Transform GetClosestAggressiveMob()
        {
            float dist = float.PositiveInfinity;
            List<AbstractMob> aggrMobsOnMap = AbstractMob.AbstractMobs;
            Transform closestAggressiveTransform = null;
            foreach (var aggressMob in aggrMobsOnMap)
            {
                if (aggressMob.IsAgressive() == false)
                    continue;
                float d = Vector3.Distance(transform.position, aggressMob.transform.position);
                if (d > dist)
                    continue;
                dist = d;
                closestAggressiveTransform = aggressMob.transform;
            }
            return closestAggressiveTransform;
        }

        private void LookAtTarget(Vector3 targetPos)
        {
            _lookAtTransform.position = targetPos;
            _firstPersonControl.SetLookAtTarget(_lookAtTransform);
        }
    }
}
