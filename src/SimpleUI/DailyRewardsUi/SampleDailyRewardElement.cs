/*
 * One day cell in the daily reward calendar. Setup stores the day, icon and count and wires the
 * click to report the day. After that, Update polls DailyRewardsModule every frame to switch the
 * claimed overlay, the background, the count visibility and the notification mark.
 */
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.DailyRewardsUi
{
    public class SampleDailyRewardElement : MonoBehaviour
    {
        [SerializeField]
        private Button _getRewardButton;
        [SerializeField]
        private GameObject _completeLayer;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Image _backGround;
        [SerializeField]
        private Sprite _completedImage;
        [SerializeField]
        private Sprite _uncompletedImage;

        [SerializeField]
        private TextMeshProUGUI _count;
        [SerializeField]
        private GameObject _selectedGameObj;
        [SerializeField]
        private GameObject _notifGameObject;
        private DailyRewardsModule _dailyRewardsModule;
        /// <summary>
        /// Holds Update off until Setup has supplied the module and the day.
        /// </summary>
        private bool _setuped;
        private int _day;

        public void Setup(int day, Sprite reward, int count, Action<int> onClick)
        {
            _dailyRewardsModule = UnitySharedLogic.Instance.SharedLogic.Get<DailyRewardsModule>();
            _icon.sprite = reward;
            _day = day;
            _count.text = IntToStringCacher.GetString(count);
            // Old listeners are removed so a reused cell reports only its latest day.
            _getRewardButton.onClick.RemoveAllListeners();
            _getRewardButton.onClick.AddListener(() =>
            {
                onClick(_day);
            });

            SetSelected(false);
            _setuped = true;
        }

        private void Update()
        {
            if (_setuped)
            {
                // Once the reward is claimed, the count is hidden and the completed background and
                // overlay are shown. The notification mark follows CanGetReward on its own.
                var isRewardGetted = _dailyRewardsModule.IsRewardGetted((byte)_day);
                _completeLayer.gameObject.SetActive(isRewardGetted);
                _count.enabled = !isRewardGetted;

                _backGround.sprite = isRewardGetted ? _completedImage : _uncompletedImage;
                _notifGameObject.gameObject.SetActive(_dailyRewardsModule.CanGetReward((byte)_day));
            }
        }

        public void SetSelected(bool selected) => _selectedGameObj.SetActive(selected);
    }
}
