/*
 * Wires the HUD's inventory and settings buttons and turns item-broken and level-up events into
 * notifications. Awake subscribes to the shared-logic events and adds the button listeners, which
 * run in the order they were added. An inventory press therefore first opens the inventory, then
 * sends analytics and plays the GUI sound. The static Notify enqueues a small notification and
 * needs no HUD instance. The remaining serialized references are exposed through read-only
 * properties or public fields for other code to reach.
 */
using Anal;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;

namespace UI.PlayerControls
{
    public class HUDView : MonoBehaviour
    {
        public AimingIndicators AimingIndicators => _aimingIndicators;
        public GameObject Touchpad => _touchpad;
        public GameObject Joystick => _joystick;
        public GameObject MainActionButtonsContainer => _maincActionButtonsContainer;
        public GameObject ActionButton => _actionButton;
        public GameObject InteractionButton => _interactionButton;

        [SerializeField]
        private GameObject _touchpad;
        [SerializeField]
        private GameObject _joystick;
        [SerializeField]
        private GameObject _maincActionButtonsContainer;
        [SerializeField]
        private GameObject _actionButton;
        [SerializeField]
        private GameObject _interactionButton;
        [SerializeField]
        private NotificationViewData _notificationSettings;
        [SerializeField]
        private Button _inventoryButton;
        [SerializeField]
        private Button _settingsButton;
        [SerializeField]
        public GameObject TutorMoveHole;
        [SerializeField]
        public GameObject TutorEyeHole;
        [SerializeField]
        private AimingIndicators _aimingIndicators;

        private bool isShowAd = true;

        private void Awake()
        {
            SetupNotifications();

            // Opens the inventory with the player doll, closes the banner, resets the SDK index to
            // -1, and schedules Chaping two seconds later.
            _inventoryButton.onClick.AddListener(() => {
                SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWtihPlayerDoll();
                UnityCallSDK.Instance.CloseBanner();
                UnityCallSDK.Instance.index = -1;
                
                Invoke("Chaping", 2f);
            });

            _inventoryButton.onClick.AddListener(OnInventoryOpenSendAnalitick);
            _inventoryButton.onClick.AddListener(PlayGUISound);
            _settingsButton.onClick.AddListener(SimpleUI.SimpleUI.Instance.Show<SimpleUI.SettingsUI>);
            _settingsButton.onClick.AddListener(PlayGUISound);
        }
        
        private void Chaping()
        {
            UnityCallSDK.Instance.GameShop();
            // Cancels any other pending Chaping calls, so two presses within two seconds lead to a
            // single GameShop call.
            CancelInvoke("Chaping");
        }

        private void OnInventoryOpenSendAnalitick()
        {
            var level = UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl();
            // Sends the player level from ExperienceModule and the current scene name.
            AnalManager.OnInventoryOpen(level, SceneNames.CurrentScene);
        }

        private void SetupNotifications()
        {
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<SomethingBrokenEvent>
                (SomethingBrokenEventHandler);
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<LevelUpEvent>
                (LevelUpEventHandler);
        }

        private void SomethingBrokenEventHandler(SomethingBrokenEvent eventData)
        {
            var def = Definitions.Get<GameItem>(eventData.ID);
            // The text is the localized item name followed by the localized broken word, shown
            // with the item icon as a Small notification.
            Notify($"{GameLocalization.Localize(def.GetNameKey())} {GameLocalization.Localize("broken_key")} ", def.LoadIcon());
        }

        private void LevelUpEventHandler(LevelUpEvent eventData)
        {
            // Level-ups use the Big notification type with no icon.
            var log = new NotifSettings(GameLocalization.Localize("new_level"), null, NotifType.Big);
            Notifications.Add(log);
        }

        public static void Notify(string text, Sprite icon = null)
        {
            var log = new NotifSettings(text, icon, NotifType.Small);
            Notifications.Add(log);
        }
    
        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
    
    /// <summary>
    /// Serializable so its public fields can be edited inside the HUD's _notificationSettings in
    /// the Inspector.
    /// </summary>
    [System.Serializable]
    public class NotificationViewData
    {
        public float ShowTime;
        public float DelayTime;
        public float HideTime;
        public float MovementTime;
        public Vector3 MovementStartPos;
    }
}
