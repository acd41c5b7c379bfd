using UnityEngine;

namespace SimpleUI
{
    public class BuildingShower : MonoBehaviour
    {
        public UpgradeUnitUI UpgradeUI;
        public DeleteUnitUI DeleteUI;
        public BuildingUIState GetBuildingUIState() { throw new System.NotImplementedException(); }
    }
}
