using UnityEngine;

namespace SimpleUI
{
    /// <summary>
    /// Holds the building panel's upgrade and delete views and tells whether the panel is shown.
    /// </summary>
    public class BuildingShower : MonoBehaviour
    {
        public UpgradeUnitUI UpgradeUI;
        public DeleteUnitUI DeleteUI;

        [SerializeField] private GameObject _buildingPanel;

        public BuildingUIState GetBuildingUIState()
        {
            return _buildingPanel.activeInHierarchy ? BuildingUIState.Show : BuildingUIState.Hide;
        }
    }
}
