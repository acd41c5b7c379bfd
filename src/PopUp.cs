/*
 * Slides a panel between a hidden and a shown anchored position along a quadratic Bézier curve
 * through a middle point. While showing it fades an optional backdrop to 75% black, and while
 * hiding it fades the backdrop back to clear. ShowWindow and DisableWindow only switch state and
 * restart the clock; Update advances the animation each frame until _time passes _estimatedTime.
 * Start builds the forward and reversed control points, so the panel must be assigned before
 * Start. When a hide reaches the hidden point, the settings decide whether the object is
 * deactivated or destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUp : MonoBehaviour
{
    [SerializeField]
    private PoUpSettings _popUpSettings;

    private Vector2[] _points;

    private Vector2[] _reversePoints;

    private float _estimatedTime = 0.3f;
    /// <summary>
    /// _time starts above _estimatedTime, so Update does nothing until a show or hide resets it to
    /// 0.
    /// </summary>
    private float _time = 0.5f;
    private PopUpState _state = PopUpState.Hide;
    /// <summary>
    /// Clears both end-of-hide actions, so a finished hide leaves the object active and in place.
    /// </summary>
    public void DontDestroyOrDisable()
    {
        _popUpSettings.DestroyAtEnd = false;
        _popUpSettings.DisableAtEnd = false;
    }

    [Serializable]
    class PoUpSettings
    {
        public RectTransform PanelToMove;
        public Image BackgroundImage;
        public bool DestroyAtEnd;
        public bool DisableAtEnd;
        public Vector2 ShowPos;
        public Vector2 HidePos;
        public Vector2 BetweenPos;
    }
    
    enum PopUpState
    {
        Show,
        Hide,
    }

    protected virtual void Start()
    {
        if (_popUpSettings.PanelToMove == null)
        {
            Debug.LogError("Panel To PopUp menu name " + transform.name + " do not set" );
            return;
        }
        _points = new Vector2[] {_popUpSettings.HidePos, _popUpSettings.BetweenPos, _popUpSettings.ShowPos};
        // The hide curve runs the same points backwards, from ShowPos through BetweenPos to
        // HidePos.
        _reversePoints = new Vector2[] {_points[2], _points[1], _points[0]};
        _popUpSettings.PanelToMove.anchoredPosition = _popUpSettings.HidePos;
    }

    public void ShowWindow()
    {
        if(_state != PopUpState.Show)
        {
            // Activating first lets Update run on an object that a previous hide deactivated.
            gameObject.SetActive(true);
            _state = PopUpState.Show;
            _time = 0;
        }
    }

    public void DisableWindow()
    {
        if (_state != PopUpState.Hide)
        {
            _state = PopUpState.Hide;
            _time = 0;
        }
    }
    
    public void Update()
    {
        if (_popUpSettings.PanelToMove == null)
            return;

        if (_time > _estimatedTime)
            return;

        // Time is added before the curve is evaluated. Vector2.Lerp clamps its fraction to 1, so
        // the frame that crosses _estimatedTime lands exactly on the end point.
        _time += Time.deltaTime;

        switch (_state)
        {
            case PopUpState.Show:
                _popUpSettings.PanelToMove.anchoredPosition = GetPoint(_points, _time);
                if (_popUpSettings.BackgroundImage != null)
                {
                    _popUpSettings.BackgroundImage.color = Color.Lerp(Color.clear, new Color(0, 0, 0, 0.75f), _time / _estimatedTime);
                }
                break;
            case PopUpState.Hide:
                _popUpSettings.PanelToMove.anchoredPosition = GetPoint(_reversePoints, _time);
                // Exact equality holds because the clamped curve returns the last point itself on
                // the final frame. If DisableAtEnd is false, the object is set active again.
                if (_popUpSettings.PanelToMove.anchoredPosition == _reversePoints[2])
                {
                    gameObject.SetActive(!_popUpSettings.DisableAtEnd);
                    
                    if (_popUpSettings.DestroyAtEnd)
                    {
                        Destroy(gameObject);
                    }
                }
                if (_popUpSettings.BackgroundImage != null)
                {
                    _popUpSettings.BackgroundImage.color = Color.Lerp( new Color(0, 0, 0, 0.75f), Color.clear, _time / _estimatedTime);
                }
                break;
        }


    }
    
    /// <summary>
    /// Evaluates the curve by de Casteljau's method: each pass lerps neighbouring points, shrinking
    /// the list by one until a single point remains. For three points at fraction 0.5, (0,0),
    /// (0,100) and (100,100) first give (0,50) and (50,100), then (25,75).
    /// </summary>
    Vector2 GetPoint(Vector2[] points, float time) 
    {
        Vector2[] newPoints = points;
        for (int i = 0; i < points.Length - 1; i++)
        {
            Vector2[] tempPoints = new Vector2[newPoints.Length - 1];
            for (int j = 0; j < tempPoints.Length; j++)
            {
                tempPoints[j] = Vector2.Lerp(newPoints[j], newPoints[j + 1], time / _estimatedTime);
            }
            newPoints = tempPoints;
        }
        return newPoints[0];
    }
}
