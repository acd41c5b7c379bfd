/*
 * Each frame forwards the stability of the PrePlacing on this object to every colour unit's
 * ShowIfCan.
 */
using UnityEngine;

namespace Core.Building {
	[RequireComponent (typeof (PrePlacing))]
	public class PrePlaceColor : MonoBehaviour {
		[SerializeField]
		private PreBuildColorUnit[] _colorUnits;

		private PrePlacing _prePlacing;

		private void Start () {
			_prePlacing = GetComponent<PrePlacing> ();
		}

		private void Update () {
			for (int i = 0; i < _colorUnits.Length; i++) {
				_colorUnits[i].ShowIfCan (_prePlacing.GetStability ());
			}
		}
	}
}
