/*
 * Tints a build preview each frame. While the stability unit has no parent, only the blue object
 * shows. Otherwise, each colour unit shows or hides depending on the current stability.
 */
using UnityEngine;

namespace Core.Building
{
    [RequireComponent(typeof(BuildUnit))]
    public class PreBuildColor : MonoBehaviour
    {
        [SerializeField] private GameObject _blueUnit;
        [SerializeField] private PreBuildColorUnit[] _colorUnits;

        private BuildUnit _buildUnit;

        void Start()
        {
            _buildUnit = GetComponent<BuildUnit>();
        }

        /// <summary>
        /// Every colour unit whose range contains the current stability is shown, so overlapping
        /// ranges can show several at once.
        /// </summary>
        void Update()
        {
            if (_buildUnit.GetStabilityUnit().GetParent() == null)
            {
                _blueUnit.SetActive(true);

                for (int i = 0; i < _colorUnits.Length; i++)
                {
                    _colorUnits[i].Hide();
                }
                return;
            }
            _blueUnit.SetActive(false);

            for (int i = 0; i < _colorUnits.Length; i++)
            {
                _colorUnits[i].ShowIfCan(_buildUnit.GetStability());
            }
        }
    }
}
