/*
 * Shows a hint panel directly above a quest-condition row, matched to the row's width and holding
 * a copy of that row. The panel displays the condition's localized help text, and its hide button
 * deactivates it.
 */
using System;
using ConcreteSharedLogic.Modules;
using static ConcreteSharedLogic.Modules.QuestModule;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QuestHintPanelUI : MonoBehaviour
{
    [SerializeField] 
    private Text _text;
    [SerializeField] 
    private Button _hideButton;

    private GameObject _conditionObject;

    public void SetQuestNotification(QuestConditionObj config, GameObject conditionObject)
    {
        // A missing text, config or row deactivates the panel and then throws, so callers receive
        // an exception.
        if (_text == null || config == null || conditionObject == null)
        {
            gameObject.SetActive(false);
            throw new Exception("Notification Text, info text or gameObject is null");
        }

        // Only one copied row is kept, so the previous copy is destroyed before a new one is made.
        if (_conditionObject != null)
        {
            Destroy(_conditionObject);
        }

        // Removing listeners first keeps repeated calls from stacking hide handlers.
        _hideButton.onClick.RemoveAllListeners();
        _hideButton.onClick.AddListener(() => {gameObject.SetActive(false);});

        var conditionRect = conditionObject.GetComponent<RectTransform>();
        var panelRect = gameObject.GetComponent<RectTransform>();
        var notifyCanvas = GetComponentInParent<Canvas>();

        // Sizes are scaled by the canvas scale factor to screen units. The y offset is half the
        // row plus half the panel, which puts the panel just above the row when both pivots are
        // centered. With scale 2, row height 50 and panel height 100, the panel rises 150 pixels.
        panelRect.position = new Vector2(conditionRect.position.x, conditionRect.position.y + conditionRect.sizeDelta.y * notifyCanvas.scaleFactor / 2 + panelRect.sizeDelta.y * notifyCanvas.scaleFactor / 2);
        panelRect.sizeDelta = new Vector2(conditionRect.sizeDelta.x, panelRect.sizeDelta.y);
        
        // worldPositionStays is true, so the copy keeps the row's on-screen position while being
        // parented under the panel.
        _conditionObject = Instantiate(conditionObject, gameObject.transform, true);
        
        _text.text = GameLocalization.Localize(config.ConditionHelpInfo);
    }
}
