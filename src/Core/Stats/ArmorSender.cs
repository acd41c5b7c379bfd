/*
 * Requires GameStats on the same object and caches a reference to it in Start; nothing else is
 * done with it.
 */
using UnityEngine;

namespace Core.Stats
{
    [RequireComponent(typeof(GameStats))]
    public class ArmorSender : MonoBehaviour
    {
        private GameStats _gameStats;

        private void Start()
        {
            _gameStats = GetComponent<GameStats>();
        }
    }
}
