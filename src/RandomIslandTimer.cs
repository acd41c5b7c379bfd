/*
 * Shows a countdown for the random island this object sits under. Enabling creates a timer label
 * from the prefab on the map UI layer and starts a coroutine that refreshes it from
 * RandomIslandsGeneratorModule every 0.1 seconds. Disabling destroys the label and stops the
 * coroutine, so each enable gets a fresh label.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;

public class RandomIslandTimer : MonoBehaviour
{
    [SerializeField] private GameObject _timerPrefab = null;
    [SerializeField] private Vector3 _timerOffsetPos = Vector3.zero;

    private TextMeshProUGUI _currentText = null;
    private GameObject _currentTimer = null;

    private string _currentIsland = string.Empty;

    private RandomIslandsGeneratorModule _randomIslandsGeneratorModule = null;

    private void OnEnable()
    {
        var tempIsland = transform.GetComponentInParent<AreaIsland>();
        _currentTimer = Instantiate(_timerPrefab, GlobalMapUI.Instance.GetOnMapUiTransform(), false);
        // Made the first sibling so the other map UI draws over it.
        _currentTimer.transform.SetAsFirstSibling();
        _currentText = _currentTimer.GetComponent<OnIslandTimer>().Initialize(transform, tempIsland, _timerOffsetPos);
        _randomIslandsGeneratorModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>();
        _currentIsland = tempIsland.nameKey;
        StartCoroutine(ShowTimer());
    }

    private void OnDisable()
    {
        DestroyImmediate(_currentTimer);
        StopAllCoroutines();
    }

    IEnumerator ShowTimer()
    {
        while (true)
        {
            var timeLeft = _randomIslandsGeneratorModule.GetTimeLeft(_currentIsland);

            // Negative times are shown as zero.
            if (timeLeft <= 0)
            {
                timeLeft = 0;
            }

            // Splits the value into hours, minutes and seconds, so 3725 shows as 01:02:05.
            _currentText.text = $"{timeLeft / 60 / 60:00}:{timeLeft / 60 % 60:00}:{timeLeft % 60:00}";

            yield return new WaitForSeconds(0.1f);
        }
    }
}
