using UnityEngine;

public class FloatRandomizer : StateMachineBehaviour
{
    [SerializeField]
    private string _floatName;

    [SerializeField]
    private float _minValue;

    [SerializeField]
    private float _maxValue;

    [SerializeField]
    private bool _isStep = true;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The float Range includes both ends. With _isStep, 0 to 3 rounds to 0, 1, 2 or 3, and the
        // two ends come up half as often.
        float value = Random.Range(_minValue, _maxValue);
        if (_isStep)
        {
            value = Mathf.RoundToInt(value);
        }

        animator.SetFloat(_floatName, value);
    }
}
