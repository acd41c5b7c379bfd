/*
 * Flashes a blood overlay whenever the stat STAT_Health changes in either direction, including
 * healing. Each frame the overlay fades back toward the clear color.
 */
using Core.Stats;
using UnityEngine;
using UnityEngine.UI;

public class ImpactIndicator : MonoBehaviour
{
	[SerializeField] private Image _bloodImage;
	[SerializeField] private Color _clearColor = Color.clear;
	[SerializeField] private Color _impactColor = Color.red;
	[SerializeField] private float _clearSpeed = 7.0f;
	[SerializeField] private GameStats _stats;

	private float _oldHealth;
	
	private void Start()
	{
		_oldHealth = _stats.GetProperty<float>("STAT_Health");
	}


	private void Update()
	{
		// Lerps a fixed fraction per frame. At 60 fps, 1/60 × 7 gives about 12% of the remaining
		// difference each frame.
		_bloodImage.color = Color.Lerp(_bloodImage.color, _clearColor, Time.deltaTime * _clearSpeed);
		var health = _stats.GetProperty<float>("STAT_Health");
		// Compares exact float values, so any change at all sets the flash colour again.
		if (_oldHealth != health)
		{
			_oldHealth = health;
			_bloodImage.color = _impactColor;
		}
	}

}
