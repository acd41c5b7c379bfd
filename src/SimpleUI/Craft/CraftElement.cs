/*
 * Shows one recipe cell in the craft grid and reports its selection to the owning CraftView.
 * SetModel stores a CraftElementModel and redraws it: the icon, the toggle group, the background,
 * and a state-driven set of markers and icon transparency. When the cell's toggle turns on, the
 * model's RootView is told the item id, so a model must be set before the toggle can be switched
 * on.
 */
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Craft
{
    public class CraftElement : MonoBehaviour
    {
        [SerializeField] private Image _background;
        [SerializeField] private Image _itemImage;
        [SerializeField] private Toggle _toggle;
        [SerializeField] private GameObject _infoMark;
        [SerializeField] private GameObject _lockMark;
        private CraftElementModel _model;

        /// <summary>
        /// The listener is added once per instance, so later SetModel calls reuse it rather than
        /// stacking handlers.
        /// </summary>
        private void Awake()
        {
            _toggle.onValueChanged.AddListener(OnToggleValueChange);
        }

        /// <summary>
        /// Only the switch to on is handled; the toggle that another toggle in the group turns off
        /// raises no selection.
        /// </summary>
        private void OnToggleValueChange(bool isOn)
        {
            if (isOn)
            {
                _model.RootView.NotifyOnSelect(_model.Item.Id);
                PlayGUISound();
            }
        }

        public void SetModel(CraftElementModel model)
        {
            _model = model;
            Draw();
        }

        private void Draw()
        {
            if (_model != null)
            {
                // Empty cells carry no Item, so the icon is loaded only for real recipes.
                if (_model.RecipeState != CraftElementState.Empty)
                {
                    _itemImage.sprite = _model.Item.LoadIcon();
                }

                // The group is reassigned only when it differs. The model's ToggleGroup must be
                // non-null here, because Equals is called on it.
                if (!_model.ToggleGroup.Equals(_toggle.group))
                {
                    _toggle.group = _model.ToggleGroup;
                }

                _background.sprite = _model.BackgroundSprite;
                SetupState();
            }
        }

        private void SetImageAlpha(float alpha)
        {
            var color = _itemImage.color;
            color.a = alpha;
            _itemImage.color = color;
        }

        /// <summary>
        /// Icon alpha is 0.5 for Unavailable, CanOpen and CantOpen, 1 for Opened and 0 for Empty.
        /// Unavailable shows the lock mark and CanOpen shows the info mark. Empty is the only state
        /// whose toggle cannot be clicked.
        /// </summary>
        private void SetupState()
        {
            switch (_model.RecipeState)
            {
                case CraftElementState.Unavailable:
                    _infoMark.SetActive(false);
                    _lockMark.SetActive(true);
                    SetImageAlpha(0.5f);
                    _toggle.interactable = true;
                    break;

                case CraftElementState.CanOpen:
                    _infoMark.SetActive(true);
                    _lockMark.SetActive(false);
                    SetImageAlpha(0.5f);
                    _toggle.interactable = true;
                    break;

                case CraftElementState.Opened:
                    _infoMark.SetActive(false);
                    _lockMark.SetActive(false);
                    SetImageAlpha(1f);
                    _toggle.interactable = true;
                    break;

                case CraftElementState.Empty:
                    _infoMark.SetActive(false);
                    _lockMark.SetActive(false);
                    SetImageAlpha(0f);
                    _toggle.interactable = false;
                    break;

                case CraftElementState.CantOpen:
                    _infoMark.SetActive(false);
                    _lockMark.SetActive(false);
                    SetImageAlpha(0.5f);
                    _toggle.interactable = true;
                    break;
            }
        }

        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }

    /// <summary>
    /// Plain data for one cell; CraftView fills it in, and an Empty cell leaves Item null.
    /// </summary>
    public sealed class CraftElementModel
    {
        public GameItem Item;
        public CraftElementState RecipeState;
        public ToggleGroup ToggleGroup;
        public Sprite BackgroundSprite;
        public CraftView RootView;
    }
}
