/*
 * Shows the upgrade target of a building: its icon, its localized name and one row per required
 * resource, cloned from a template row. Start shows the empty state. Each Init call destroys the
 * previous rows before building new ones.
 */
using ConcreteSharedLogic.src.Items;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
	public class UpgradeUnitUI : MonoBehaviour
	{
		[SerializeField] private Image _mainIcon = null;
		[SerializeField] private TextMeshProUGUI _textLabel = null;
		[SerializeField] private GameObject _resWindow = null;

		List<GameObject> _resObjects = new List<GameObject>();

		void Start()
		{
			Init(null);
		}

		public void Init(BuildItem upgradeItem)
		{
			for (int i = 0; i < _resObjects.Count; i++)
				Destroy(_resObjects[i]);
			_resObjects = new List<GameObject>();
			if (upgradeItem == null)
			{
				_mainIcon.sprite = null;
				_mainIcon.color = Color.clear;
				_textLabel.text = GameLocalization.Localize("buildingUI_noUpgradable");
				return;
			}
			_mainIcon.sprite = upgradeItem.LoadIcon();
			_mainIcon.color = Color.white;
			_textLabel.text = GameLocalization.Localize(upgradeItem.GetNameKey());
			foreach (var resPair in upgradeItem.Resources)
			{
				// Clones sit beside the template under its parent and are activated one by one, so
				// the template itself can stay hidden.
				var res = Instantiate(_resWindow, _resWindow.transform.parent, false);
				res.SetActive(true);
				// Index 1 takes the second Image found, counting the row root first, so each row
				// needs at least two Images.
				res.GetComponentsInChildren<Image>()[1].sprite = Definitions.Get<GameItem>(resPair.Key).LoadIcon();
				res.GetComponentInChildren<TextMeshProUGUI>().text = IntToStringCacher.GetString(resPair.Value);
				_resObjects.Add(res);
			}
		}
	}
}
