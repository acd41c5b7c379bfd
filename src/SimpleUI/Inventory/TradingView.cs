using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory.Trading;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    /// <summary>
    /// Panel for the trader island's trade: the requested items and a button that claims the
    /// reward once all of them are delivered.
    /// </summary>
    public class TradingView : MonoBehaviour
    {
        [SerializeField] private TradeRequrrementsController _tradeRequrrementsController;
        [SerializeField] private Button _completeButton;
        [SerializeField] private Image _buttonImage;
        [SerializeField] private Sprite _grayButton;
        [SerializeField] private Sprite _greenButton;

        private TradeIslandModule _tradeIslandModule;

        private void Awake()
        {
            _tradeIslandModule = UnitySharedLogic.Instance.SharedLogic.Get<TradeIslandModule>();
            _completeButton.onClick.AddListener(() =>
            {
                // The module pays out only for an active, completed trade.
                if (_tradeIslandModule.GetReward())
                    SingletonMonoBehaviour<SimpleUI>.Instance.Hide<InventoryView>();
            });
        }

        /// <summary>
        /// Polled every frame so the button follows deliveries made by drag or double click.
        /// </summary>
        private void Update()
        {
            var isCompleted = _tradeIslandModule.IsActive() && _tradeIslandModule.IsCompleted();
            _completeButton.enabled = isCompleted;
            _buttonImage.sprite = isCompleted ? _greenButton : _grayButton;
        }

        public void ColoriseRecievers(IGameItemReciever sender)
        {
            _tradeRequrrementsController.Colorise(sender);
        }

        public void DeselectAll()
        {
            _tradeRequrrementsController.DeselectAll();
        }
    }
}
