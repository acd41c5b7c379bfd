/*
 * Shows an edge-of-screen marker for a world object on the global map while that object lies
 * outside a margin-inset screen rectangle. Get spawns an instance under the map UI container, and
 * SetPointer binds the target, sprite and world offset. From then on, LateUpdate projects the
 * target to screen space each frame and hides the marker when the point is inside the rectangle.
 * Otherwise it clamps the marker to the rectangle edge and turns it toward the point, while the
 * icon is counter-rotated so it stays upright.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalMapObjectPointer : MonoBehaviour
{
    [SerializeField] private Vector2 _bottomLineOffset;
    [SerializeField] private Vector2 _topLineOffset;
    [SerializeField] private Image _targetIcon;
    [SerializeField] private GameObject _root;
    [SerializeField] private AimOnGlobalMapUnit _aimOnComponent;

    private RectTransform _rectTrans;
    private Camera _mainCam;
    private Vector3 _newPos;
    private Vector3 _screenCenter = Vector3.zero;
    private Vector3 _targetWorldOffset;
    private Transform _buttonTarget;
    private bool _isInited;

    /// <summary>
    /// Prefab cache shared by all instances; loaded from Resources on the first Get and reused
    /// afterwards.
    /// </summary>
    private static GameObject _pointerPrefab;

    public static GlobalMapObjectPointer Get()
    {
        if (_pointerPrefab == null)
            _pointerPrefab = (GameObject) Resources.Load("UI/GlobalMapObjectPointer");

        // Parents under GlobalMapUI's map container without keeping world position, so
        // GlobalMapUI.Instance must already be set when Get is called.
        return Instantiate(_pointerPrefab, GlobalMapUI.Instance.GetOnMapUiTransform(), false)
            .GetComponent<GlobalMapObjectPointer>();
    }

    private void Start()
    {
        _mainCam = Camera.allCameras[0];
        _rectTrans = GetComponent<RectTransform>();
        // Integer division, so a 1921-pixel-wide screen gives 960; computed once, so later
        // resolution changes are not picked up.
        _screenCenter.x = Screen.width / 2;
        _screenCenter.y = Screen.height / 2;

        // Hidden until the first update decides visibility.
        SetPointerVisible(false);
    }

    public void Remove()
    {
        Destroy(gameObject);
    }

    public Transform GetTarget()
    {
        return _buttonTarget;
    }

    public void SetPointer(Transform target, Sprite sprite, Vector3 targetWorldOffset)
    {
        _targetWorldOffset = targetWorldOffset;
        _buttonTarget = target;
        _targetIcon.sprite = sprite;
        _aimOnComponent.Init(target);

        // Until this is set LateUpdate does nothing, since _buttonTarget would still be null.
        _isInited = true;
    }

    private void LateUpdate()
    {
        if (_isInited)
            UpdatePointer();
    }

    private void SetPointerVisible(bool isVisible)
    {
        _root.SetActive(isVisible);
    }

    private void UpdatePointer()
    {
        _newPos = _mainCam.WorldToScreenPoint(_buttonTarget.position + _targetWorldOffset);

        var isObjOutside = IsTrackedObjOutOfScreen(_newPos);
        SetPointerVisible(isObjOutside);
        
        if (isObjOutside)
        {
            CalcPosition();
            CalcRotation();
        }
    }

    private void CalcPosition()
    {
        // Left and bottom margins come from _bottomLineOffset, right and top from _topLineOffset;
        // with width 1920 and x offsets 50 and 50, x = 2000 becomes 1870.
        _newPos.x = Mathf.Clamp(_newPos.x, _bottomLineOffset.x, Screen.width - _topLineOffset.x);
        _newPos.y = Mathf.Clamp(_newPos.y, _bottomLineOffset.y, Screen.height - _topLineOffset.y);

        _rectTrans.position = _newPos;
    }

    private void CalcRotation()
    {
        var dir = _newPos - _screenCenter;
        // Measured from the screen centre to the clamped position, plus 90: a point to the right,
        // direction (1,0), gives 90 degrees, and one straight above gives 180.
        var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + 90;

        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        // Undoes the frame's rotation on the icon so the sprite stays upright.
        _targetIcon.transform.localEulerAngles = -transform.localEulerAngles;
    }

    private bool IsTrackedObjOutOfScreen(Vector3 screenPos)
    {
        // Same bounds that CalcPosition clamps to, so an out-of-screen point always ends up on the
        // rectangle edge.
        if (screenPos.x < _bottomLineOffset.x || screenPos.x > Screen.width - _topLineOffset.x)
            return true;

        if (screenPos.y < _bottomLineOffset.y || screenPos.y > Screen.height - _topLineOffset.y)
            return true;

        return false;
    }
}
