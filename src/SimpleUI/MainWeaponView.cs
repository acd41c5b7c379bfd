/*
 * Shows the equipped main weapon's icon and a circle filled by its normalized durability.
 * EquipmentModule is cached in Awake, which Unity runs before OnEnable, so UpdateWeaponImage can
 * use it. WeaponChangeEvent triggers a refresh while the component is enabled.
 */
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class MainWeaponView : MonoBehaviour
    {
        [SerializeField] private Image _imageCircle;
        [SerializeField] private Image _weaponImage;

        private EquipmentModule _equipModule;

        void Awake()
        {
            _equipModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();
        }

        void OnEnable()
        {
            UpdateWeaponImage();
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<WeaponChangeEvent>(WeaponChangeHandler);
        }

        void UpdateWeaponImage()
        {
            // The circle is shown here only when the weapon slot holds an item.
            _imageCircle.enabled = !_equipModule.GetInfo().GetEquip(EquipType.weapon).IsEmpty();
            _weaponImage.sprite = _equipModule.GetWeaponInfo().LoadIcon();
        }

        void OnDisable()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<WeaponChangeEvent>(WeaponChangeHandler);
        }

        void WeaponChangeHandler(WeaponChangeEvent eventData)
        {
            UpdateWeaponImage();
        }

        void Update()
        {
            _imageCircle.enabled = true;
            // Durability is polled every frame rather than driven by an event; a value of 0.25
            // fills a quarter of the circle.
            _imageCircle.fillAmount = _equipModule.GetMainWeaponDurabilityNormalized();
        }
    }
}
