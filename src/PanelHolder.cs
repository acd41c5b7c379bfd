/*
 * Toggles the assigned panel on or off each time the "Build" custom button is released, checked
 * every frame.
 */
using Core.Character;
using DarkTonic.MasterAudio;
using UnityEngine;

public class PanelHolder : MonoBehaviour
{
    [SerializeField] private GameObject _panel;

    private void Update()
    {
        if (CustomInput.CustomButton.AllButtons["Build"].GetButtonUp())
        {
            _panel.SetActive(!_panel.activeSelf);
        }
    }
}
