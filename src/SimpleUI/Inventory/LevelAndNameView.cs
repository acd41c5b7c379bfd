/*
 * Shows the player's level. Start fetches ExperienceModule, and Update rewrites the level text
 * every frame.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;

namespace SimpleUI.Inventory
{
	public class LevelAndNameView : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI _level;
		[SerializeField] private TextMeshProUGUI _playerName;
		private ExperienceModule _playerStats;
		private void Start()
		{
			_playerStats = UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>();
		}

		private void Update()
		{
			// The string comes from IntToStringCacher for the current level value.
			_level.text = IntToStringCacher.GetString(_playerStats.GetLvl());
		}
	}
}
