/*
 * Places a clickable island icon at the screen position of a world target on every LateUpdate once
 * SetIslandIcon has run. A click plays a sound, opens the trip information for islands that allow
 * travel, and always moves the map camera to the target.
 */
using Core.GlobalMap;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class OnIslandIcon : MonoBehaviour, IIslandIcon
{
    [SerializeField]
    private Vector3 _offset = new Vector3(0f, -10f, 0f);
    Transform _buttonTarget;
    RectTransform _ourTransform;
    Camera _mainCam;
    Vector3 newPos;
    Quaternion _lookRotation;
    bool _initialized = false;
    AreaIsland _currentIsland;
    Sprite _currentSprite;
    [SerializeField]
    Sprite[] _images;
    Button _button;

    void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnButtonClick);
    }

    public void SetIslandIcon(Transform target, int difficult, bool enableTimer, AreaIsland currentIsland, Vector3 addedOffset, Sprite Image = null)
    {
        _mainCam = Camera.allCameras[0];
        _ourTransform = GetComponent<RectTransform>();
        _buttonTarget = target;

        // Without an explicit sprite, difficulty picks one counting from 1: difficulty 1 uses
        // _images[0], so it must lie between 1 and the array length.
        _currentSprite = !Image ? _images[difficult - 1] : Image;
        GetComponent<UnityEngine.UI.Image>().sprite = _currentSprite;
        _initialized = true;
        _currentIsland = currentIsland;
        // The offset accumulates across calls: the default (0,-10,0) with (0,5,0) added twice
        // becomes (0,0,0).
        _offset += addedOffset;
    }

    void LateUpdate()
    {
        if (_initialized)
        {
            newPos = _mainCam.WorldToScreenPoint(_buttonTarget.position + _offset);
            _ourTransform.transform.position = newPos;
        }
    }

    private void OnButtonClick()
    {
        PlayGUISound();
        if (_currentIsland != null && _currentIsland.CanTravel())
        {
            TravelManager.instance.ShowStartTripInformationCanvas(_currentIsland.nameKey);
        }

        CameraMover.Instance.SetPositionToMove(_buttonTarget.position);
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
