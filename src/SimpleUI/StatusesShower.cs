/*
 * Each frame, shows a blocking image and a pulsing no-connection icon while the shared logic is
 * not initialized and has been without internet longer than the warning threshold. Otherwise both
 * are hidden, including before Init supplies the shared logic.
 */
using UnityEngine;
using TMPro;

namespace SimpleUI
{
	public class StatusesShower : SingletonMonoBehaviour<StatusesShower>
	{
		[SerializeField] public UnityEngine.UI.Image _blockImage = null;
		[SerializeField] public UnityEngine.UI.Image _noWifiImage = null;
		[SerializeField] private TextMeshProUGUI _textStatus = null;
		
		private ConcreteSharedLogic.src.UnitySharedLogic _sharedLogic;

		public void Init(ConcreteSharedLogic.src.UnitySharedLogic sharedLogic)
		{
			_sharedLogic = sharedLogic;
		}

		private void Update()
		{
			if (_sharedLogic == null || _sharedLogic.IsInitialized || _sharedLogic.WithoutInternetTime <= ConcreteSharedLogic.src.UnitySharedLogic.TimeToShowWarningWirhoutInternet)
			{
				_blockImage.enabled = false;
				_noWifiImage.enabled = false;
				return;
			}

			_blockImage.enabled = true;
			_noWifiImage.enabled = true;
			// PingPong moves between 0 and 0.5, so the scale swings from 1 to 1.5. At Time.time
			// 0.7 it is 0.3, giving a scale of 1.3.
			float coeff = Mathf.PingPong(Time.time, 0.5f) + 1;
			_noWifiImage.transform.localScale = Vector3.one * coeff;
		}
	}
}
