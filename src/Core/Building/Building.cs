/*
 * Recalculates stability for every BuildUnit under this object, starting with the currently most
 * stable units and ending with the least stable.
 */
using System.Linq;
using UnityEngine;

namespace Core.Building
{
    public class Building : MonoBehaviour
    {
        [ContextMenu("CalcStab")]
        public void CalcStability()
        {
            BuildUnit[] stabUnits = transform.GetComponentsInChildren<BuildUnit>();
            var tmpStabs = stabUnits.OrderByDescending(stab => stab.GetStability()).ToArray();
            foreach (var stab in tmpStabs)
            {
                stab.CalculateStability();
            }
        }
    }
}
