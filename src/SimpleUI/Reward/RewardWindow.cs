/*
 * Fills and opens the reward popup. It clears the previous item rows, sets the header image, title
 * and description, and instantiates one row per reward item ID with its count. The scroll
 * decorations are shown only for more than five items. The OK button is rewired on each call to
 * run the caller's callback and then hide the window.
 */
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Reward
{
    public class RewardWindow : MonoBehaviour
    {
        [SerializeField]
        private Button _okButton;

        [SerializeField]
        private Image _headImage;

        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private Text _descriptionText;

        [SerializeField]
        private RewardItemVsCount _sampleElement;

        [SerializeField]
        private Transform _itemsParent;

        [SerializeField]
        private Image[] _scrollImages;

        [SerializeField]
        private ContentSizeFitter _contentSizeFitter;
        
        public void ShowReward(string title, string rewardDescription, Sprite headImage, Dictionary<string, int> rewardItems, Action okCallback)
        {
            // Clears the rows from the previous call so repeated shows do not stack entries.
            DTMonoHelper.DestroyAllChildren(_itemsParent);
            _headImage.sprite = headImage;
            _titleText.text = title;
            _descriptionText.text = rewardDescription;

            // Each key is an item ID resolved through Definitions, and each value is the count
            // displayed on the row. The template may be inactive, so every copy is activated.
            foreach (var kvp in rewardItems)
            {
                var element = Instantiate(_sampleElement, _itemsParent, worldPositionStays: false);
                element.gameObject.SetActive(true);
                element.Setup(Definitions.Get<GameItem>(kvp.Key), kvp.Value);
            }

            // Enabled only for more than five items: six items show the scroll images, and five or
            // fewer hide them.
            foreach (var scrollImage in _scrollImages)
            {
                scrollImage.enabled = rewardItems.Count > 5;
            }

            // Removes the listeners from the previous call so an old callback cannot fire again.
            // okCallback must not be null, because its Invoke method is bound here. Listeners run
            // in the order added: the callback first, then the hide.
            _okButton.onClick.RemoveAllListeners();
            _okButton.onClick.AddListener(okCallback.Invoke);
            _okButton.onClick.AddListener(SimpleUI.Instance.Hide<RewardWindow>);
            SimpleUI.Instance.Show<RewardWindow>();
            // Toggling the fitter off and on makes it recalculate the layout for the new rows.
            _contentSizeFitter.enabled = false;
            _contentSizeFitter.enabled = true;
        }
    }
}
