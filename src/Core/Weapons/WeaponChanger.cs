/*
 * Swaps the tool held in a character's hand. SetNewWeapon loads the tool prefab, reads which hand
 * it belongs to, and sets the animator's IsLeftChange or IsRightChange flag, leaving the swap to a
 * later ChangeWeapon call. For the name overload, when the animator lacks that flag, it swaps at
 * once. ChangeWeapon clears both flags, destroys the tools already in that hand and instantiates
 * the prefab under the hand bone. For the player, the component also follows EquipmentModule,
 * re-equipping on enable and on each WeaponChangeEvent.
 */
using System;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Character;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Weapons
{
    public class WeaponChanger : MonoBehaviour
    {
        private string _weaponName;
        private ToolsGameItem _item;
        private Animator _anim;
        private EquipmentModule _equipmentModule;

        /// <summary>
        /// Decided once in Awake; it gates the module lookup and the event subscription, so
        /// non-player characters change tools only through direct SetNewWeapon calls.
        /// </summary>
        private bool _isPlayer;

        /// <summary>
        /// Unity runs Awake before OnEnable, so _isPlayer and _equipmentModule are already set
        /// here.
        /// </summary>
        private void OnEnable()
        {
            if (_isPlayer)
            {
                UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<WeaponChangeEvent>(WeaponChangeHandler);
                EquipWeapon();
            }
        }

        private void OnDisable()
        {
            if (_isPlayer)
            {
                UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<WeaponChangeEvent>(WeaponChangeHandler);
            }
        }

        private void WeaponChangeHandler(WeaponChangeEvent eventData)
        {
            EquipWeapon();
        }

        private void EquipWeapon()
        {
            Debug.Log("Equiping weapon " + _equipmentModule.GetWeaponInfo().Id);
            SetNewWeapon(_equipmentModule.GetWeaponInfo());
        }

        private void Awake()
        {
            _anim = GetComponent<Animator>();
            _isPlayer = IsPlayerChecker.IsPlayerComponent(this);

            if (_isPlayer)
            {
                _equipmentModule = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
            }
        }

        public void SetNewWeapon(ToolsGameItem item)
        {
            _item = item;
            _weaponName = item.Id;

            var weaponObj = item.LoadPrefab();
            // Failures throw here, while AddWeapon simply returns, so a missing prefab or tool
            // surfaces when the weapon is selected.
            if (weaponObj == null) throw new ArgumentNullException("weaponObj " + _weaponName);

            var weapon = weaponObj.GetComponent<AbstractTool>();
            if (weapon == null) throw new ArgumentNullException("weapon");

            // Only the left and right hand are handled, and a tool with any other main hand
            // changes no flag. Unlike the name overload, no immediate swap happens when the
            // animator lacks the parameter.
            switch (weapon.GetMainHand())
            {
                case HumanBodyBones.LeftHand:
                    if (AnimContainParam.ContainsParam(_anim, AnimatorHashes.IsLeftChange))
                    {
                        _anim.SetBool("IsLeftChange", true);
                    }

                    break;

                case HumanBodyBones.RightHand:
                    if (AnimContainParam.ContainsParam(_anim, AnimatorHashes.IsRightChange))
                    {
                        _anim.SetBool("IsRightChange", true);
                    }

                    break;
            }
        }

        public void SetNewWeapon(string weaponName)
        {
            // _item is not cleared here, so an item set earlier still takes priority in
            // ChangeWeapon.
            _weaponName = weaponName;
            var weaponObj = GetObj(weaponName);
            if (weaponObj == null) throw new ArgumentNullException("weaponObj");

            var weapon = weaponObj.GetComponent<AbstractTool>();
            if (weapon == null) throw new ArgumentNullException("weapon");

            switch (weapon.GetMainHand())
            {
                case HumanBodyBones.LeftHand:
                    if (AnimContainParam.ContainsParam(_anim, AnimatorHashes.IsLeftChange))
                    {
                        _anim.SetBool("IsLeftChange", true);
                    }
                    else
                    {
                        ChangeWeapon();
                    }

                    break;

                case HumanBodyBones.RightHand:
                    if (AnimContainParam.ContainsParam(_anim, AnimatorHashes.IsRightChange))
                    {
                        _anim.SetBool("IsRightChange", true);
                    }
                    else
                    {
                        ChangeWeapon();
                    }

                    break;
            }
        }

        private GameObject GetObj(string weaponName)
        {
            // The name is a path under a Resources folder, so "Bow" loads Tools/Bow.
            return Resources.Load<GameObject>("Tools/" + weaponName);
        }

        /// <summary>
        /// Clears whichever change flags the animator has, then adds the pending tool, preferring a
        /// stored _item over _weaponName.
        /// </summary>
        public void ChangeWeapon()
        {
            if (AnimContainParam.ContainsParam(_anim, AnimatorHashes.IsRightChange))
            {
                _anim.SetBool("IsRightChange", false);
            }

            if (AnimContainParam.ContainsParam(_anim, AnimatorHashes.IsLeftChange))
            {
                _anim.SetBool("IsLeftChange", false);
            }
            
            if (_item != null)
            {
                AddWeapon(_item);
            }
            else
            {
                AddWeapon(_weaponName);   
            }
        }

        private void AddWeapon(string weaponName)
        {
            var obj = GetObj(weaponName);

            if (obj == null) return;

            var weapon = obj.GetComponent<AbstractTool>();

            if (weapon == null) return;

            // The old tool in the same hand is removed before the new one is instantiated under
            // that hand's bone.
            RemoveWeapon(weapon.GetMainHand());

            var tr = _anim.GetBoneTransform(weapon.GetMainHand());

            Instantiate(obj, tr);
        }

        private void AddWeapon(ToolsGameItem item)
        {
            var obj = item.LoadPrefab();

            var weapon = obj.GetComponent<AbstractTool>();

            if (weapon == null) return;

            RemoveWeapon(weapon.GetMainHand());

            var tr = _anim.GetBoneTransform(weapon.GetMainHand());

            Instantiate(obj, tr);
        }
        
        private void RemoveWeapon(HumanBodyBones hand)
        {
            // Only active tools are found, because GetComponentsInChildren skips inactive objects
            // by default.
            var tools = GetComponentsInChildren<AbstractTool>();

            for (int i = 0; i < tools.Length; i++)
            {
                if (tools[i].GetMainHand() == hand)
                {
                    // Deactivated first because Destroy takes effect only at the end of the frame,
                    // so the old tool stops showing and acting at once.
                    tools[i].gameObject.SetActive(false);
                    Destroy(tools[i].gameObject);
                }
            }
        }
    }
}
