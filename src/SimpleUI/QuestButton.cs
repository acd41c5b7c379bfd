/*
 * Drives the quest button: a tap either collects the reward of a completed tracked quest or opens
 * QuestManagerUI, and a badge shows how many items need attention. Start wires the click
 * listeners, caches QuestModule and polls UpdateNotifCounter every second. Opening the quest UI
 * also reports to AnalManager and UnityCallSDK. Two seconds later, Chaping sends progress events,
 * and PlayerPrefs flags make the "People" events fire only while the flag is unset.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.Modules;
using TMPro;
using Anal;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;

namespace SimpleUI
{
    public class QuestButton : MonoBehaviour
    {
        [SerializeField] private bool _takeRewardOnTap;
        [SerializeField] private TextMeshProUGUI _countOfNotif;
        [SerializeField] private GameObject _notifyGameObject;
        [SerializeField] private Button _button;

        private QuestModule _questModule;
        private bool isShowAd = true;
        void Start()
        {
           
            // Clearing listeners first drops any set in the Inspector, so only the handlers chosen
            // here fire.
            _button.onClick.RemoveAllListeners();

            if (_takeRewardOnTap)
            {
                _button.onClick.AddListener(ButtonClickHandler);
            }
            else
            {
                _button.onClick.AddListener(ShowQuestManagerUI);
            }
            _button.onClick.AddListener(PlayGUISound);

            _questModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule>();
            // The first call runs immediately, then repeats every second.
            InvokeRepeating("UpdateNotifCounter", 0, 1);
        }

        private void SendAnal()
        {
            AnalManager.OnQuestOpen(SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule>().GetActiveQuests().Count, SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
        }

        private void ButtonClickHandler()
        {
            var quest = _questModule.GetTrackedQuest();
            // Falls through to opening the quest UI when no quest is tracked or the tracked quest
            // is not completed.
            if (quest != null && _questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, quest.QuestId))
            {
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule>().CollectReward(quest.QuestId);
                string chapingChanpName = GameLocalization.Localize(quest.QuestKeyName);
                // PlayerPrefs.GetInt returns 0 for a missing key, so the first completion sends
                // this event and sets the flag to 1.
                if (PlayerPrefs.GetInt("Game_OpenMissionCompletedPeople") == 0)
                {
                    UnityCallSDK.U3dCallSDKGameProgress("Game_OpenMissionCompletedPeople", chapingChanpName, null, null, null);
                    PlayerPrefs.SetInt("Game_OpenMissionCompletedPeople", 1);
                }

                UnityCallSDK.U3dCallSDKGameProgress("Game_OpenMissionCompletedNum", chapingChanpName, null, null, null);
                return;
            }
            ShowQuestManagerUI();

        }

        private void ShowQuestManagerUI()
        {
            SingletonMonoBehaviour<global::SimpleUI.SimpleUI>.Instance.Show<QuestManagerUI>();
            SendAnal();
            Singleton<UnityCallSDK>.Instance.CloseBanner();
            Singleton<UnityCallSDK>.Instance.index = -1;
            // Chaping runs two seconds after the UI opens.
            Invoke("Chaping", 2);
        }

        private void Chaping() {
            Singleton<UnityCallSDK>.Instance.GameMission();
            
            if (PlayerPrefs.GetInt("Game_OpenMissionPeople") == 0)
            {
                PlayerPrefs.SetInt("Game_OpenMissionPeople", 1);
                UnityCallSDK.U3dCallSDKGameProgress("Game_OpenMissionPeople", null, null, null, null);
            }
            UnityCallSDK.U3dCallSDKGameProgress("Game_OpenMissionNum", null, null, null, null);

            // Cancels any other pending Chaping calls: two taps within two seconds schedule two
            // calls, and the first to run cancels the second.
            CancelInvoke("Chaping");
        }

        private void UpdateNotifCounter()
        {
            int countOfQuests = 0;
            
            foreach (var quest in _questModule.GetActiveQuests())
            {
                // Each quest not yet seen adds one, and CheckQuestCompleted is called for every
                // active quest on each poll.
                countOfQuests = !_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId) ? countOfQuests + 1 : countOfQuests;

                _questModule.CheckQuestCompleted(quest);
            }

            // A ready daily reward adds one more, so 2 unseen quests plus a ready reward shows
            // "3".
            countOfQuests += SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<DailyRewardsModule>().TimeToNextReward() == 0 ? 1 : 0;

            // The badge is updated only when both fields are assigned; the counting and completion
            // checks above run either way.
            if (_countOfNotif != null && _notifyGameObject != null)
            {
                _countOfNotif.text = $"{countOfQuests}";
                _notifyGameObject.SetActive(countOfQuests > 0);
            }
        }
        
        void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
