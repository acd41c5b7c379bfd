using Core.Interactions;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    /// <summary>
    /// Holds the building panel's upgrade and delete views and tells whether the panel is shown.
    /// While it shows, the player's detector upgrades, or removes when the delete toggle is on; else it
    /// interacts as usual.
    /// </summary>
    public class BuildingShower : MonoBehaviour
    {
        public UpgradeUnitUI UpgradeUI;
        public DeleteUnitUI DeleteUI;

        [SerializeField] private GameObject _buildingPanel;
        [SerializeField] private Toggle _deleteToggle;
        [SerializeField] private GameObject _placeButton;
        [SerializeField] private GameObject _deleteButton;
        [SerializeField] private GameObject _buildsView;
        [SerializeField] private GameObject _furnsView;

        private InteractionDetector _detector;

        public BuildingUIState GetBuildingUIState()
        {
            return _buildingPanel.activeInHierarchy ? BuildingUIState.Show : BuildingUIState.Hide;
        }

        private void Update()
        {
            var type = GetBuildingUIState() == BuildingUIState.Hide ? InteractionType.Default
                : _deleteToggle.isOn ? InteractionType.Destroy : InteractionType.Upgrade;
            UpgradeUI.gameObject.SetActive(type == InteractionType.Upgrade);
            DeleteUI.gameObject.SetActive(type == InteractionType.Destroy);
            _placeButton.SetActive(type != InteractionType.Destroy);
            _deleteButton.SetActive(type == InteractionType.Destroy);
            // Hidden, the lists drop their preview (as closing the panel does), so a removal's save
            // does not take it for placed furniture.
            _buildsView.SetActive(!_deleteToggle.isOn);
            _furnsView.SetActive(!_deleteToggle.isOn);

            // The player may spawn after this HUD, and again in each scene.
            if (_detector == null)
            {
                var player = GameObject.FindGameObjectWithTag("Player");
                _detector = player != null ? player.GetComponent<InteractionDetector>() : null;
            }
            if (_detector != null)
                _detector.SetInteractionType(type);
        }
    }
}
