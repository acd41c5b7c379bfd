/*
 * Screen-space icon button that follows an island's world position. When clicked, it plays a GUI
 * sound, opens the trip-start panel if the island can be travelled to, and moves the camera toward
 * the island. Awake wires the click handler once. SetIslandIcon must run before the icon follows
 * anything: it caches the camera, target and island and sets _initialized, which LateUpdate
 * checks.
 */
using ConcreteSharedLogic.src.Items;
using Core.GlobalMap;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class OnSpecialIslandIcon : MonoBehaviour, IIslandIcon
{
    [SerializeField]
    private Sprite _sprite;
    [SerializeField]
    private Vector3 _offset = new Vector3(0, -10, 0);
    
    private Transform _buttonTarget;
    private RectTransform _ourTransform;
    private Camera _mainCam;
    private AreaIsland _currentIsland;
    private bool _initialized;
    private Button _btn;

    private void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnButtonClick);
    }

    public void SetIslandIcon(Transform target, int difficult, bool enableTimer, AreaIsland currentIsland, Vector3 addedOffset, Sprite Image = null)
    {
        
        _mainCam = Camera.allCameras[0];
        _ourTransform = GetComponent<RectTransform>();
        _buttonTarget = target;
        
        // A non-null Image argument replaces the serialized sprite; otherwise the sprite set in
        // the inspector is kept.
        _sprite = Image ? Image : _sprite;
        GetComponent<Image>().sprite = _sprite;
        
        _initialized = true;
        
        _btn = GetComponent<Button>();

        _currentIsland = currentIsland;

        if (_btn != null)
        {
            _btn.onClick.AddListener(PlayGUISound);
        }

        // The added offset accumulates across calls: two calls with (0,2,0) move the default
        // (0,-10,0) to (0,-6,0).
        _offset += addedOffset;
    }

    Vector3 newPos;
    Quaternion _lookRotation;
    void LateUpdate()
    {
        if (_initialized)
        {
            newPos = _mainCam.WorldToScreenPoint(_buttonTarget.position + _offset);
            _ourTransform.transform.position = newPos;
        }
    }
    
    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }

    private Button _button;
    private void OnButtonClick()
    {
        PlayGUISound();
        
        if (_currentIsland != null && _currentIsland.CanTravel())
        {
            TravelManager.instance.ShowStartTripInformationCanvas(_currentIsland.nameKey);
        }

        // The camera moves to the target even when the island is null or cannot be travelled to;
        // _buttonTarget is only set by SetIslandIcon.
        CameraMover.Instance.SetPositionToMove(_buttonTarget.position);
    }
}
