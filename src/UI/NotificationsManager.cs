/*
 * Shows queued notifications one at a time through per-type controllers and turns quest events
 * into new notifications. OnAwake registers the controllers found under _controllersRoot by
 * NotifType, and Setup must then be called to hook SimpleUI and the quest events. Each frame,
 * Update takes one item from Notifications into _toShow and hands it to the matching controller.
 * It does so only when more than a second has passed since the last shown item, the scene allows
 * it, and no other controller is showing. An item the controller refuses stays in _toShow and is
 * retried next frame.
 */
using System;
using ConcreteSharedLogic.Modules;
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;

namespace UI
{
    public class NotificationsManager : SingletonMonoBehaviour<NotificationsManager>
    {
        private static readonly float _logShowDelay = 1f;

        private Dictionary<NotifType, INotifController> _controllers = new Dictionary<NotifType, INotifController>();
        private float _lastLogShowTimer = 0f;
        /// <summary>
        /// Time.deltaTime adds up each frame; at 60 fps, a little over 60 frames must pass after a
        /// show before this turns true.
        /// </summary>
        private bool CanShowByTime => _lastLogShowTimer > _logShowDelay;
        private bool IsOnWorldMap => SceneNames.CurrentScene == "globalMap_1";
        private bool IsOnIntermediateScene => string.IsNullOrEmpty(SceneNames.CurrentScene) || SceneNames.CurrentScene == "SceneLoader" || SceneNames.CurrentScene == "PrivacyPolicy";

        /// <summary>
        /// Loader and privacy-policy scenes block all notifications, any open SimpleUI window
        /// blocks them on the world map, and elsewhere the HUD must be the topmost active window.
        /// </summary>
        private bool CanShowAny
        {
            get
            {   
                if (IsOnIntermediateScene) return false;
                if (IsOnWorldMap) return !SimpleUI.SimpleUI.Instance.IsActiveAny();
                return SimpleUI.SimpleUI.Instance.IsLastActiveSibling<UI.PlayerControls.HUDView>();
            }
        }

        [SerializeField] private Transform _controllersRoot;
        private QuestModule _questModule;
        private TutorialModule _tutorialModule;
        private INotifController _currentController;
        private NotifSettings _toShow;


        private void OnQuestTakenHandler(QuestTakedEvent eventData)
        {
            var quest = eventData.Quest;
            // New-quest notices are skipped until the tutorial is finished; only Setup sets
            // _tutorialModule.
            if (_tutorialModule.IsTutorialCompleted())
            {
                NotifSettings log = new NotifSettings(
                    string.Format(GameLocalization.Localize("new_quest_added_notif"),
                        GameLocalization.Localize(quest.QuestKeyName).ToUpper()), null, NotifType.Default);
                Notifications.Add(log);
            }
        }

        private void OnQuestRewardTakenHandler(QuestRewardTakenEvent eventData)
        {
            var log = new NotifSettingsHIDQuest(eventData.Quest, "quest_reward_taken_notif_title");
            Notifications.Add(log);
        }

        protected override void OnAwake()
        {
            base.OnAwake();

            var controllers = _controllersRoot.GetComponentsInChildren<INotifController>();
            foreach (var controller in controllers)
            {
                // Dictionary.Add throws if two controllers report the same NotifType.
                _controllers.Add(controller.NotifType, controller);
            }
        }

        private void Update()
        {
            _lastLogShowTimer += Time.deltaTime;

            if (!CanShowByTime) return;
            if (!CanShowAny) return;

            if (_toShow == null)
            {
                if (Notifications.Queue.Count == 0) return;
                _toShow = Notifications.Get();
            }

            Show(_toShow);
        }

        private void OnSetAsLastSiblingHandler(Type siblingType)
        {
            if (IsOnIntermediateScene) return;
            // On the world map any window change cancels running notifications; elsewhere, only a
            // window other than the HUD coming to the top does.
            if (IsOnWorldMap || siblingType != typeof(UI.PlayerControls.HUDView))
                CancelAllActiveNotifs();
        }

        private void CancelAllActiveNotifs()
        {
            foreach (var controller in _controllers.Values)
            {
                controller.CancelAll();
            }
        }

        private void ResetShowState()
        {
            _lastLogShowTimer = 0;
            _toShow = null;
        }

        private bool CanShow(INotifController controller)
        {
            foreach (var pair in _controllers)
            {
                // The controller about to show may already be showing; only another busy
                // controller blocks it.
                if (pair.Value == controller) continue;
                if (pair.Value.ShowsAny)
                    return false;
            }

            return true;
        }

        private void Show(NotifSettings settings)
        {
            // A type with no registered controller makes this indexer throw.
            _currentController = _controllers[settings.NotifType];
            if (!CanShow(_currentController)) return;
            if (!_currentController.Show(settings)) return;

            ResetShowState();
        }

        public void Setup()
        {
            SimpleUI.SimpleUI.Instance.OnSetAsLastSibling += OnSetAsLastSiblingHandler;

            _tutorialModule = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>();
            _questModule = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>();

            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<QuestRewardTakenEvent>
                (OnQuestRewardTakenHandler);
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<QuestTakedEvent>
                (OnQuestTakenHandler);
        }
    }
}
