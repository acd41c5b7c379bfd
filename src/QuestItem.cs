/*
 * List entry for one quest, showing its icon and localized name. It exposes toggles for the
 * highlight frame, tracked marker, completion mark and notification badge. SetQuest replaces the
 * button's listeners with the given actions followed by a GUI sound. IsChosenQuest reports whether
 * the highlight frame is active and enabled.
 */
using System;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class QuestItem : MonoBehaviour
{
    [SerializeField]
    private Image _questImage;
    [SerializeField]
    private Text _questName;
    [SerializeField]
    private Button _questItemButton;
    [SerializeField]
    private Image _highlightFrame;
    [SerializeField]
    private Image _trackedImage;
    [SerializeField]
    private Image _completeImage;
    [SerializeField]
    private Image _notificationImage;

    public bool IsChosenQuest => _highlightFrame.isActiveAndEnabled;
    
    public void SetQuest(string questImageName, string questName, bool isSeen, params Action[] buttonAction)
    {
        _questImage.sprite = GameItem.LoadIcon(questImageName);
        _questName.text = GameLocalization.Localize(questName);
        
        // Clearing first lets an entry be reused without earlier actions firing; the supplied
        // actions then run in the order given, and the sound plays last.
        _questItemButton.onClick.RemoveAllListeners();

        foreach (var action in buttonAction)
        {
            _questItemButton.onClick.AddListener(action.Invoke);
        }
        
        _questItemButton.onClick.AddListener(PlayGUISound);
        
        // isSeen is passed directly as the notification badge's enabled state.
        SetNotificationQuest(isSeen);
    }

    public void HighlighQuest(bool highlightState)
    {
        _highlightFrame.enabled = highlightState;
    }
    
    public void SetTrackedHighlight(bool state)
    {
        _trackedImage.enabled = state;
    }

    public void SetQuestCompleted(bool state)
    {
        _completeImage.enabled = state;
    }

    public void SetNotificationQuest(bool state)
    {
        _notificationImage.enabled = state;
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
