/*
 * Swaps the weapon model in the first-person hands when the equipment module reports a change.
 * Awake fetches the EquipmentModule. OnEnable subscribes to WeaponChangeEvent and equips at once.
 * Each equip validates the weapon's prefab and raises the animator's IsRightChange flag without
 * spawning anything. The public ChangeWeapon then clears the flag, destroys whatever hangs under
 * the weapon bone and instantiates the new prefab there.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Weapons;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class FPWeaponChanger : MonoBehaviour
{
    [SerializeField]
    private Transform _weaponBoneTransform;

    private ToolsGameItem _weapon;

    private Animator _anim;

    private EquipmentModule _equipmentModule;

    private void OnEnable()
    {
        UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<WeaponChangeEvent>(WeaponChangeHandler);
        // Must be assigned before EquipWeapon, because SetNewWeapon writes to the animator.
        _anim = GetComponent<Animator>();
        EquipWeapon();
    }

    private void OnDisable()
    {
        if (UnitySharedLogic.Instance.SharedLogic != null)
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
        SetNewWeapon(_equipmentModule.GetWeaponInfo());
    }

    private void Awake()
    {
        _equipmentModule = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
    }

    /// <summary>
    /// Throws when the prefab is missing or has no AbstractTool. On success it only stores the item
    /// and starts the change animation; the model is not created until ChangeWeapon.
    /// </summary>
    public void SetNewWeapon(ToolsGameItem item)
    {
        _weapon = item;
        GameObject weaponPrefab = item.LoadPrefab();
        if (weaponPrefab == null)
        {
            throw new System.ArgumentNullException("weaponObj " + _weapon.Id);
        }

        if (weaponPrefab.GetComponent<AbstractTool>() == null)
        {
            throw new System.ArgumentNullException("weapon");
        }

        _anim.SetBool(AnimatorHashes.IsRightChange, true);
    }

    private GameObject GetObj(string weaponName)
    {
        return Resources.Load<GameObject>("Tools/" + weaponName);
    }

    public void ChangeWeapon()
    {
        _anim.SetBool(AnimatorHashes.IsRightChange, false);
        AddWeapon(_weapon);
    }

    private void AddWeapon(ToolsGameItem item)
    {
        GameObject weaponPrefab = item.LoadPrefab();
        // A prefab without an AbstractTool leaves the current weapon in place.
        if (!(weaponPrefab.GetComponent<AbstractTool>() == null))
        {
            RemoveWeapon();
            GameObject weapon = Object.Instantiate(weaponPrefab, _weaponBoneTransform);
            // Zeroing the local pose snaps the weapon onto the bone regardless of how the prefab
            // was authored.
            weapon.transform.localPosition = Vector3.zero;
            weapon.transform.localRotation = Quaternion.identity;
        }
    }

    private void RemoveWeapon()
    {
        // Destroy is deferred until the end of the frame, so childCount does not shrink during the
        // loop and every child is visited.
        for (int i = 0; i < _weaponBoneTransform.childCount; i++)
        {
            Object.Destroy(_weaponBoneTransform.GetChild(i).gameObject);
        }
    }
}
