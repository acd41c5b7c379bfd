/*
 * Counts down extraction hits: every Extract call decrements _chopCount and raises OnDamage, and
 * once the count reaches zero OnDie follows.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Core.Stats
{
    public class Extracter : MonoBehaviour, IExtractable
    {
        [SerializeField] private int _chopCount = 4;
        public UnityEvent OnDamage;
        public UnityEvent OnDie;

        public void Extract()
        {
            _chopCount--;
            OnDamage.Invoke();
         
            // With the default of 4, the fourth call raises OnDie; later calls raise it again
            // because the count keeps falling below zero.
            if (_chopCount <= 0)
            {
               OnDie.Invoke();
            }
        } 
    }
}
