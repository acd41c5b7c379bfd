/*
 * Keeps a text input field or label in sync with the player's stored name. On enable, it wires
 * input edits to save the name through the shared player stats module. It also subscribes to
 * name-change events, which refresh the displayed text. Either component may be missing from the
 * object, so each use is null-checked.
 */
using TMPro;
using UnityEngine;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.Modules;

public class ChangeName : MonoBehaviour
{
    private TMP_InputField _inputField;
    private TextMeshProUGUI _nameText;

    private void OnEnable()
    {
        _inputField = GetComponent<TMP_InputField>();
        _nameText = GetComponent<TextMeshProUGUI>();

        if(_inputField != null)
        {
            // Clearing first keeps repeated enables from stacking duplicate SaveNewName listeners.
            _inputField.onValueChanged.RemoveAllListeners();
            _inputField.onValueChanged.AddListener(SaveNewName);
        }

        // Paired with the unsubscribe in OnDisable so a disabled object stops reacting to name
        // changes.
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<PlayerStatsNameChangedEvent>(NameChangedHandler);

        SetName();
    }

    private void OnDisable()
    {
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<PlayerStatsNameChangedEvent>(NameChangedHandler);
    }

    private void NameChangedHandler(PlayerStatsNameChangedEvent eventData)
    {
        SetName();
    }

    private void SetName()
    {
        var name = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<PlayerStatsModule>().GetName();

        if(_inputField != null)
        {
            // Assigning text to the input field also raises onValueChanged, so SaveNewName
            // receives the name that was just read.
            _inputField.text = name ?? string.Empty;
        }

        if(_nameText != null)
        {
            _nameText.text = name ?? string.Empty;
        }
    }

    /// <summary>
    /// Called on every change to the field, so each keystroke is saved straight away.
    /// </summary>
    private void SaveNewName(string newName)
    {
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<PlayerStatsModule>().ChangeName(newName);
    }
}
