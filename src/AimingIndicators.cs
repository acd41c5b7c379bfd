/*
 * Drives the crosshair UI each frame from the player's target finder and the equipped weapon's
 * crosshair type. OnEnable fetches the equipment module and restarts the Init coroutine, which
 * polls every frame until it finds the Player-tagged object with an FPTargetFinder; Update does
 * nothing until then. Melee crosshairs show one of three states taken from the target finder,
 * while the ranged crosshair follows the target passed in through SetRangedWeaponTarget.
 */
using System;
using System.Collections;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using UnityEngine;

public class AimingIndicators : MonoBehaviour
{
    [SerializeField] private GameObject _noActive;
    [SerializeField] private GameObject _noTarget;
    [SerializeField] private GameObject _getTarget;

    [SerializeField] private GameObject _greenAimIcon;
    
    [SerializeField] private GameObject _rangedAim;
    [SerializeField] private Vector3 _rangedCrosshairOffset = new Vector3(0, 5.0f, 0);
    
    private FPTargetFinder _playerTargetFinder;
    private SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModule _playerEquipmentModule;

    private Transform _targetToAim;
    private bool _canHit;

    private IEnumerator _init = null;

    private void OnEnable()
    {
        _playerEquipmentModule = UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModule>();

        // Stops a search left over from an earlier enable, so only one Init polls at a time.
        if (_init != null)
        {
            StopCoroutine(_init);
        }

        _init = Init();
        StartCoroutine(_init);
    }

    private IEnumerator Init()
    {
        // Keeps polling while the Player object exists without an FPTargetFinder, because the loop
        // ends only once the component is found.
        while (_playerTargetFinder == null)
        {
            var playerGO = GameObject.FindGameObjectWithTag("Player");
            if (playerGO == null)
            {
                yield return null;
                continue;
            }
            _playerTargetFinder = playerGO.GetComponent<FPTargetFinder>();
            yield return null;
        }

        _init = null;
        yield break;
    }

    void Update()
    {
        if (_playerTargetFinder == null)
        {
            return;
        }

        _greenAimIcon.SetActive(_playerTargetFinder.IsActive());
        
        UpdateMeleeAimingIndicator(_playerEquipmentModule.GetWeaponInfo().CrosshairType);
    }

    /// <summary>
    /// Stored for the ranged crosshair; a null target sends it back to screen center on the next
    /// Update.
    /// </summary>
    public void SetRangedWeaponTarget(Transform target, bool canHit)
    {
        _targetToAim = target;
        _canHit = canHit;
    }

    private void UpdateMeleeAimingIndicator(CrosshairType weaponType)
    {
        // All three melee states are cleared first, so at most one of them is shown afterwards.
        _noActive.SetActive(false);
        _noTarget.SetActive(false);
        _getTarget.SetActive(false);
        switch (weaponType)
        {
            case CrosshairType.Melee:

                _rangedAim.SetActive(false);
            
                if (_playerTargetFinder.IsActive())
                {
                    if (_playerTargetFinder.GetTargetTrans() == null)
                        _noTarget.SetActive(true);
                    else
                        _getTarget.SetActive(true);
                }
                else
                    _noActive.SetActive(true);
                break;
            
            
            case CrosshairType.Ranged:
            {
                _rangedAim.SetActive(true);
            
                RangeCrosshairUI rangedCrosshair = _rangedAim.GetComponent<RangeCrosshairUI>();

                if (_targetToAim != null)
                {
                    // Projects a point offset above the target, 5 units up by default, into screen
                    // space using the first enabled camera.
                    _rangedAim.GetComponent<RectTransform>().position = Camera.allCameras[0].WorldToScreenPoint(_targetToAim.position + _rangedCrosshairOffset);
                    rangedCrosshair.LockAim();
                    rangedCrosshair.CanHit(_canHit);
                }
                else
                {
                    // Uses integer halves of the screen size, so a width of 1081 pixels gives x =
                    // 540.
                    _rangedAim.GetComponent<RectTransform>().position =
                        new Vector2(Screen.width / 2, Screen.height / 2);
                    rangedCrosshair.UnLockAim();
                }
                break;
            }
                
            // Any other crosshair type throws on every Update call.
            default:
                throw new ArgumentOutOfRangeException(nameof(weaponType), weaponType, null);
        }
    }
}
