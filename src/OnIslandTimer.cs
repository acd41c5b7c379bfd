/*
 * Keeps a clickable timer label at the screen position of an island target and hands its text
 * component to the caller to fill in. A click opens the trip information when the island allows
 * travel and moves the map camera to the target.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnIslandTimer : MonoBehaviour
{
    [SerializeField]
    private Vector3 _offset = new Vector3(0f, 10f, 0f);

    [SerializeField]
    private TextMeshProUGUI _text;

    private Transform _buttonTarget;
    private RectTransform _ourTransform;
    private Camera _mainCam;
    private AreaIsland _currentIsland;
    private Button _button;

    private void Awake()
    {
        // The click handler needs a Button, so one is added if the object has none.
        _button = GetComponent<Button>() ?? gameObject.AddComponent<Button>();
        _button.onClick.AddListener(OnButtonClick);
    }

    public TextMeshProUGUI Initialize(Transform target, AreaIsland island, Vector3 addedOffsetPos)
    {
        _buttonTarget = target;
        _ourTransform = GetComponent<RectTransform>();
        _mainCam = Camera.allCameras[0];
        _currentIsland = island;
        // As with the island icon, repeated calls keep adding to the offset rather than replacing
        // it.
        _offset += addedOffsetPos;
        return _text;
    }

    /// <summary>
    /// This runs with no initialization check, so Initialize must be called before the first
    /// Update.
    /// </summary>
    void Update()
    {
        _ourTransform.position = _mainCam.WorldToScreenPoint(_buttonTarget.position + _offset);
    }

    private void PlayGUISound()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
    }

    private void OnButtonClick()
    {
        PlayGUISound();
        if (_currentIsland != null && _currentIsland.CanTravel())
        {
            TravelManager.instance.ShowStartTripInformationCanvas(_currentIsland.nameKey);
        }

        Core.GlobalMap.CameraMover.Instance.SetPositionToMove(_buttonTarget.position);
    }
}
