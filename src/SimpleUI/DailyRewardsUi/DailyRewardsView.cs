/*
 * Runs the daily reward calendar for the current month. Each time the view is enabled, it rebuilds
 * one SampleDailyRewardElement per day from the DailyRewardConfig definitions and hides the detail
 * panel. Clicking a day selects it and fills in the reward details. Update then polls
 * DailyRewardsModule every frame to choose between the claim button, a claimed status, or a
 * countdown. The claim button asks the module for the selected day's reward.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using JM.LinqFaster;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.DailyRewardsUi
{
    public class DailyRewardsView : MonoBehaviour
    {
        [SerializeField]
        private Transform _contentParent;
        private DailyRewardConfig _currentDay;
        private DailyRewardsModule _dailyRewardsModule;
        [SerializeField]
        private Image _dayREsultImage;

        [SerializeField]
        private TextMeshProUGUI _dayRewardDescription;

        [SerializeField]
        private TextMeshProUGUI _resultCount;

        [SerializeField]
        private Text _resultDesc;

        [SerializeField]
        private Text _resultName;

        [SerializeField]
        private Text _resultStatusText;

        [SerializeField]
        private SampleDailyRewardElement _sampleElement;

        [SerializeField]
        private Text _textOfMonth;
        [SerializeField]
        private Button _claimRewardButton;
        [SerializeField]
        private GameObject _resultStatusGameObject;

        private readonly Dictionary<int, SampleDailyRewardElement> _elements = new Dictionary<int, SampleDailyRewardElement>();

        /// <summary>
        /// Day 0 means nothing is selected. Setting a non-zero day loads that day's config, and any
        /// value refreshes the highlight on every day element.
        /// </summary>
        private int CurrentSelected
        {
            get => _currentDay?.Day ?? 0;
            set
            {
                if (value != 0)
                {
                    _currentDay = Definitions.GetAll<DailyRewardConfig>().FirstF(c => c.Day == value);
                }
                else
                {
                    _currentDay = null;
                }

                foreach(var pair in _elements)
                {
                    pair.Value.SetSelected(value == pair.Key);
                }
            }
        }
        private void OnEnable()
        {
            _dailyRewardsModule = UnitySharedLogic.Instance.SharedLogic.Get<DailyRewardsModule>();
            // Clearing listeners first keeps one claim handler, however often the view is
            // re-enabled.
            _claimRewardButton.onClick.RemoveAllListeners();
            _claimRewardButton.onClick.AddListener(() =>
            {
                if(_currentDay != null)
                {
                    _dailyRewardsModule.GetReward((byte)_currentDay.Day);
                }

            });

            FullRefresh();
        }

        /// <summary>
        /// Resets the selection, destroys and recreates all day elements, and hides every detail
        /// widget until a day is clicked.
        /// </summary>
        public void FullRefresh()
        {
            CurrentSelected = 0;
            _contentParent.DestroyAllChildren();
            _elements.Clear();

            _dayREsultImage.enabled = false;
            _dayRewardDescription.enabled = false;
            _resultCount.enabled = false;
            _resultName.enabled = false;
            _resultDesc.enabled = false;
            _resultStatusText.enabled = false;
            _claimRewardButton.gameObject.SetActive(false);
            _resultStatusGameObject.gameObject.SetActive(false);
            var currentTime = SharedTime.GetDateTime();
            _textOfMonth.text = string.Format(GameLocalization.Localize("daily_month_reward"), GameLocalization.Localize("daily_month_" + currentTime.Month));
            // The month comes from SharedTime, so a 28-day month builds elements 1 to 28. Each of
            // those days needs a config whose Reward has at least one entry; only the first entry
            // is shown.
            var days = DateTime.DaysInMonth(currentTime.Year, currentTime.Month);
            for (int i = 1; i <= days; i++)
            {
                var newElement = Instantiate(_sampleElement, _contentParent, false);
                newElement.gameObject.SetActive(true);
                var day = i;
                Debug.Log(day);
                var config = Definitions.GetAll<DailyRewardConfig>().FirstF(c => c.Day == day).Reward;
                newElement.Setup(day, Definitions.Get<GameItem>(config.Keys.First()).LoadIcon(), config.Values.First(), OnClickedElem);
                _elements.Add(i, newElement);
            }

        }

        /// <summary>
        /// The details are filled only when the selected day has a config.
        /// </summary>
        private void OnClickedElem(int day)
        {
            CurrentSelected = day;
            if (_currentDay != null)
            {
                var item = Definitions.Get<GameItem>(_currentDay.Reward.Keys.First());
                var count = _currentDay.Reward.Values.First();
                _dayREsultImage.enabled = true;
                _dayREsultImage.sprite = item.LoadIcon();
                _dayRewardDescription.enabled = true;
                _dayRewardDescription.text = string.Format(GameLocalization.Localize("daily_day_reward"), day);
                _resultCount.enabled = true;
                _resultCount.text = IntToStringCacher.GetString(count);
                _resultName.enabled = true;
                _resultName.text = GameLocalization.Localize(item.GetNameKey());
                _resultDesc.enabled = true;
                _resultDesc.text = GameLocalization.Localize(item.GetDescriptionKey());
                _resultStatusText.enabled = true;
            }
        }

        /// <summary>
        /// Nothing is polled until a day is selected. The claimed state takes priority over the
        /// timer.
        /// </summary>
        private void Update()
        {
            if (_currentDay == null)
            {
                return;
            }
            if (_dailyRewardsModule.IsRewardGetted((byte)_currentDay.Day))
            {
                _claimRewardButton.gameObject.SetActive(false);
                _resultStatusGameObject.SetActive(true);
                _resultStatusText.text = GameLocalization.Localize("daily_reward_claimed");
            }
            else
            {
                // The module value is multiplied by 10000, the number of TimeSpan ticks in a
                // millisecond, so it is read as milliseconds.
                var timeToGadet = new TimeSpan(_dailyRewardsModule.TimeToGetReward((byte)_currentDay.Day) * 10000);
                // The claim button appears only when no time is left and the module also allows
                // the claim.
                if (Math.Abs(timeToGadet.TotalSeconds) < Mathf.Epsilon && _dailyRewardsModule.CanGetReward((byte)_currentDay.Day))
                {
                    _claimRewardButton.gameObject.SetActive(true);
                    _resultStatusGameObject.SetActive(false);
                }
                else
                {
                    _claimRewardButton.gameObject.SetActive(false);
                    _resultStatusGameObject.SetActive(true);
                    // Example: 3,723,000 ms is 1 h 2 min 3 s, shown as "1", "02", "3". 90,000,000
                    // ms is 25 h, so TotalDays is about 1.04 and the next-day text receives 1.
                    if (timeToGadet.TotalDays < 1)
                    {
                        _resultStatusText.text = string.Format(GameLocalization.Localize("daily_reward_time"), $"{timeToGadet.Hours}", $"{timeToGadet.Minutes:00}", $"{timeToGadet.Seconds}");
                    }
                    else
                    {
                        _resultStatusText.text = string.Format(GameLocalization.Localize("daily_reward_nextday"), (int)timeToGadet.TotalDays);
                    }
                }
            }
        }
    }
}
