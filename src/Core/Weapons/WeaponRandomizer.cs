/*
 * Shows exactly one of the listed weapon objects, chosen at random in Start after all of them have
 * been hidden.
 */
using UnityEngine;

namespace Core.Weapons
{
    public class WeaponRandomizer : MonoBehaviour
    {
        [SerializeField] private GameObject[] _weapons = null;
        
        private void Start()
        {
            for (int i = 0; i < _weapons.Length; i++)
            {
                _weapons[i].SetActive(false);
            }

            // The int overload excludes the upper bound, so with 3 weapons the index is 0, 1 or 2.
            int index = Random.Range(0, _weapons.Length);
            _weapons[index].SetActive(true);
        }
    }
}
