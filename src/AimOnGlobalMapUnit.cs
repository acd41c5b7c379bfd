/*
 * Moves the global map camera to a target transform when its button is clicked; Init must supply
 * the target before the first click, and the target's position is read at click time.
 */
using UnityEngine;
using UnityEngine.UI;

public class AimOnGlobalMapUnit : MonoBehaviour
{
    private Transform _buttonTarget;
    [SerializeField] private Button _button;


    private void Awake()
    {
        _button.onClick.AddListener(OnButtonClick);
    }


    public void Init(Transform target)
    {
        _buttonTarget = target;
    }


    private void OnButtonClick()
    {
        Core.GlobalMap.CameraMover.Instance.SetPositionToMove(_buttonTarget.position);
    }
}
