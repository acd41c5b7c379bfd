/*
 * Drives the thirst and hunger labels. Start caches the stats module, the starting thirst and
 * hunger values and the original text color of the thirst label. DoThings tints a label and pulses
 * its scale up and then back down.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace SimpleUI.Inventory
{
	public class ThirstAndHungerView : MonoBehaviour
	{

		public Vector3 ScaleValue = new Vector3(1.3f, 1.3f, 1.3f);
		public float TimeToScale = 0.3f;
		public float TimeToReturnScale = 0.3f;
		[SerializeField] private TextMeshProUGUI _thirst;
		[SerializeField] private TextMeshProUGUI _hunger;
		private PlayerStatsModule _playerStats;
		private Color _cachedTextColor;
		private float _cachedThirst;
		private float _cachedHunger;
		void Start()
		{
			_playerStats = UnitySharedLogic.Instance.SharedLogic.Get<PlayerStatsModule>();
			_cachedThirst = _playerStats.GetThirst();
			_cachedHunger = _playerStats.GetHunger();
			_cachedTextColor = _thirst.color;
		}
		
		private void DoThings(int comparer, TextMeshProUGUI text)
		{
			
			// A comparer of zero or below gives red, and a positive one gives green. For example,
			// -2 gives Red and 3 gives Green.
			Color thingTextColor = comparer <= 0 ? RaftColors.Red : RaftColors.Green;
			text.color = thingTextColor;
			// Restarts any tweens already on this transform before the new scale tween starts.
			text.transform.DORestart(true);
			text.transform.DOScale(ScaleValue, TimeToScale)
				.OnComplete(() =>
				{
					text.transform.DOScale(Vector3.one, TimeToReturnScale)
						.OnComplete(() =>
						{
							// When the scale is back to one, the color resets to the thirst
							// label's color cached in Start, for either label.
							text.color = _cachedTextColor;
						});
				});
		}
		
		void Update()
		{
		}
	}
}
