/*
 * One second after start, it hands the sibling WeaponChanger a weapon name chosen at random from
 * _weapons.
 */
using System.Collections;
using Core.Weapons;
using UnityEngine;

public class EnemyWeapon : MonoBehaviour
{
    [SerializeField] private string[] _weapons;
    
    private WeaponChanger _changer;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1);
        _changer = GetComponent<WeaponChanger>();

        // The int overload of Random.Range excludes its upper bound, so every index from 0 to
        // Length-1 can be chosen.
        _changer.SetNewWeapon(_weapons[Random.Range(0, _weapons.Length)]);
    }
}
