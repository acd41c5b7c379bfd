using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;

namespace Tutorial
{
    public class TutorialManager : MonoBehaviour
    {
        public class ButtonsManager
        {
            public void DisableButton(string name) { throw new System.NotImplementedException(); }
            public void EnableButton(string name) { throw new System.NotImplementedException(); }
            public void ActiveButtonOn(string name, float scale) { throw new System.NotImplementedException(); }
            public void ActiveButtonOff() { throw new System.NotImplementedException(); }
            public void SetActiveOfButton(string name, bool value) { throw new System.NotImplementedException(); }
            public GameObject GetButtonObj(string name) { throw new System.NotImplementedException(); }
            public void SetToStartingStateAllButtons() { throw new System.NotImplementedException(); }
        }

        public class TargetManager
        {
            public GameObject GetTargetObj(string name) { throw new System.NotImplementedException(); }
            public void CreateTarget(Vector3 position, Transform parent) { throw new System.NotImplementedException(); }
            public void DeleteAllTargets() { throw new System.NotImplementedException(); }
            public void AddUnit(string name, GameObject obj) { throw new System.NotImplementedException(); }
        }

        public RectTransform FurnRect;
        public RectTransform FurnScrollViewRect;
        public RectTransform BuildingScrollViewRect;
        public RectTransform AccessBuildButtonRect;
        public RectTransform CloseBuildButtonRect;
        public RectTransform BuildButtonRect;
        public RectTransform AttackButtonRect;
        public void ChangeStep(TutorialStep step) { throw new System.NotImplementedException(); }
        public void DestroyThis() { throw new System.NotImplementedException(); }
        public ButtonsManager GetButtonsManager() { throw new System.NotImplementedException(); }
        public TargetManager GetTargetManager() { throw new System.NotImplementedException(); }
        public TutorialMessage GetTutMessageManager() { throw new System.NotImplementedException(); }
        public GestureManager GetGestureManager() { throw new System.NotImplementedException(); }
        public BorderManager GetBorderManager() { throw new System.NotImplementedException(); }
        public BuildingShower GetBuildingShower() { throw new System.NotImplementedException(); }
    }
}
