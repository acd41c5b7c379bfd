/*
 * Shows the equipment fast-usage slot as a button: its icon, a stack count for consumables, and a
 * click that asks EquipmentModule to use the slot. The module is fetched once in Awake from the
 * shared-logic singleton. While enabled, the component listens for FastUsageSlotChangeEvent and
 * redraws from the module's current equipment info, so the view never stores the item itself.
 */
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class FastUsageButton : MonoBehaviour
    {
        [SerializeField] private Sprite _defaultIcon;
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _countText;
        [SerializeField] private Button _button;

        private EquipmentModule _equipmentModule;

        void Awake()
        {
            _equipmentModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();

            // Listeners run in the order they were added, so the slot is used before the click
            // sound plays.
            _button.onClick.AddListener(_equipmentModule.UseFastUsageSlot);
            _button.onClick.AddListener(PlayGUISound);
        }

        void OnEnable()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<FastUsageSlotChangeEvent>(FastUsageSlotChangedHandler);
            // Redraws on enable because slot changes made while the component was disabled were
            // not received.
            Redraw();
        }

        void OnDisable()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<FastUsageSlotChangeEvent>(FastUsageSlotChangedHandler);
        }

        void FastUsageSlotChangedHandler(FastUsageSlotChangeEvent eventData)
        {
            Redraw();
        }

        void Redraw()
        {
            var item = _equipmentModule.GetInfo().GetEquip(EquipType.fastslot);
            if (item.IsEmpty())
            {
                _icon.sprite = _defaultIcon;
                _countText.gameObject.SetActive(false);
                // Disabling the Button component rather than the GameObject keeps the default icon
                // visible while the button ignores clicks.
                _button.enabled = false;
                return;
            }

            var gameItem = item.Item;
            _icon.sprite = gameItem.LoadIcon();
            _button.enabled = true;
            
            // This is an exact type comparison, so a subclass of Consumables gets no count text.
            if (gameItem.GetType() == typeof(Consumables))
            {
                _countText.gameObject.SetActive(true);
                _countText.text = IntToStringCacher.GetString(item.Count);
            }
            else
            {
                _countText.gameObject.SetActive(false);
            }
        }

        void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
