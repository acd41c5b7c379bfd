/*
 * Each press on a quest condition toggles the shared quest hint panel taken from SimpleUI. A
 * hidden panel is first filled with this condition's config and object and then shown; a visible
 * one is hidden.
 */
using static ConcreteSharedLogic.Modules.QuestModule;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SimpleUI.HintShower
{
    public class QuestHintTouchHandler : MonoBehaviour, IPointerDownHandler
    {
        private QuestConditionObj _questConditionsConfig;
        private GameObject        _conditionObj;
        private Vector2           _positionDown;
        private QuestHintPanelUI  _hintPanel;

        public void Setup(QuestConditionObj config, GameObject conditionObject)
        {
            _questConditionsConfig = config;
            _conditionObj = conditionObject;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _positionDown = eventData.position;
            _hintPanel = SimpleUI.Instance.GetOrCreate<QuestHintPanelUI>();

            // The active state is read before SetActive flips it, so the panel is filled only on
            // the press that opens it.
            if (!_hintPanel.isActiveAndEnabled)
            {
                _hintPanel.SetQuestNotification(_questConditionsConfig, _conditionObj);
            }

            _hintPanel.gameObject.SetActive(!_hintPanel.isActiveAndEnabled);
            // Moving the panel to the last sibling draws it above its siblings.
            _hintPanel.transform.SetAsLastSibling();
        }
    }
}
