/*
 * Polls EnergyManager about every 0.1 s for as long as the object lives, updating the countdown,
 * the fill bar and the "current/max" counter.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnergyUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _counter;
    [SerializeField] private TextMeshProUGUI _timeLeft;
    [SerializeField] private Image _fillImage;
    
    private int _timeToNextEnergy;

    private IEnumerator Start()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            _timeToNextEnergy = EnergyManager.instance.GetTimeToEnergy();
            
            // Seconds are shown as mm:ss and minutes wrap at 60; for example, 3725 gives 62 % 60 =
            // 2 minutes and 5 seconds, shown as 02:05.
            _timeLeft.text = $"{(_timeToNextEnergy / 60 % 60):00}:{(_timeToNextEnergy % 60):00}";
            
            // The countdown is hidden once energy equals the maximum.
            _timeLeft.enabled = EnergyManager.instance.GetEnergyCount() != EnergyManager.instance.GetMaxEnergy();

            // The float casts avoid integer division; for example, 3 of 10 gives a fill of 0.3
            // rather than 0.
            _fillImage.fillAmount = (float) EnergyManager.instance.GetEnergyCount() / (float) EnergyManager.instance.GetMaxEnergy();
            
            _counter.text = $"{EnergyManager.instance.GetEnergyCount()}/{EnergyManager.instance.GetMaxEnergy()}";
            
            yield return new WaitForSeconds(0.1f);
        }
    }
}
