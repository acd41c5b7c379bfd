/*
 * Removes a BuildUnit when Run is called, unless furniture is placed inside it. Selection looks up
 * the BuildItem for the unit's current level and type. That item supplies the icon and name shown
 * in the DeleteUnitUI and the id reported to AnalManager on removal. After removal, the builds are
 * saved through BuildManager.SaveAfterFrame.
 */
using Anal;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using JM.LinqFaster;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SimpleUI;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Core.Interactions.Concrete
{
    public class BuildRemoveInteraction : AbstractInteraction
    {
        [SerializeField]
        private BuildType _buildType;

        private BuildItem _buildItem;
        private DeleteUnitUI _deleteUnitUI;

        protected override void OnEnable()
        {
            _interactionType = InteractionType.Destroy;
            base.OnEnable();
            _deleteUnitUI = UnityEngine.Object.FindObjectOfType<BuildingShower>().DeleteUI;
        }
        
        public override void Run(GameObject interactor)
        {            
            if (GetComponentInChildren<Core.Building.FurnUnit>(true) != null)
            {
                HUDView.Notify(GameLocalization.Localize(GameLocalization.Localize("buildingUI_CantRemoveBuild")));
                return;
            }

            var dBuild = GetComponent<Core.Building.IRemovable>();
            if (dBuild != null)
            {
                // _buildItem is only filled by SetSelected, so the analytics call is skipped if
                // Run comes without a prior selection.
                if (_buildItem != null)
                {
                    AnalManager.OnRemove(_buildItem.Id, UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
                }
                dBuild.Remove();
                Core.Building.BuildManager.SaveAfterFrame();
            }
        }
        
        public override void SetSelected(bool isSelected)
        {
            base.SetSelected(isSelected);            
            _buildItem = null;
            var items = Definitions.GetAll<BuildItem>();
            var unit = GetComponent<Core.Building.BuildUnit>();
            for (var i = 0; i < items.Count; i++)
            {
                // Matches the current level, not the next one as the upgrade interactions do.
                if (items[i].Level == unit.GetLevel() && items[i].BuildType == _buildType)
                {
                    _buildItem = items[i];
                    break;
                }
            }

            if (_deleteUnitUI != null && isSelected)
            {
                _deleteUnitUI.Init(_buildItem.LoadIcon(), GameLocalization.Localize(_buildItem.GetNameKey()));
            }
            else if (_deleteUnitUI != null && !isSelected)
            {
                // Deselecting clears the icon and shows the not-selected text.
                _deleteUnitUI.Init(null, GameLocalization.Localize("delete_object_not_selected_key"));
            }
        }

    }
}
