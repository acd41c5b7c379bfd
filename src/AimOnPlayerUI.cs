/*
 * Centers the global map camera on the raft: the button, wired in Start after any earlier
 * listeners are cleared, plays a GUI sound and moves the camera to the raft's position at the
 * moment of the click.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class AimOnPlayerUI : MonoBehaviour
{
    private Transform _buttonTarget;
    [SerializeField] private Button _button;

    private void Start()
    {
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(OnButtonClick);
        _buttonTarget = RaftMover.instance.transform;

    }

    private void OnButtonClick()
    {
        PlayGUISound();
        Core.GlobalMap.CameraMover.Instance.SetPositionToMove(_buttonTarget.position);
        
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
