/*
 * Shows thirst and hunger warning icons from the player stats module each frame. An icon appears
 * when its stat is 20 or below, and its alpha pulses when the stat equals zero. The public
 * PingPong flag forces both icons on and pulsing whatever the stats are.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class DehydratedAndHungerChecker : MonoBehaviour
    {
        [SerializeField] private Image _dehydrated;
        [SerializeField] private Image _starved;

        private PlayerStatsModule _playerStatsModule;

        public bool PingPong;

        /// <summary>
        /// Pulse alpha is PingPong(time * OneParam, SecondParam) + ThirdParam, so the defaults
        /// sweep alpha between 0.5 and 1.0, taking 0.625 s each way.
        /// </summary>
        public float OneParam = 0.8f;
        public float SecondParam = 0.5f;
        public float ThirdParam = 0.5f;

        void Start()
        {
            _playerStatsModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerStatsModule>();
        }

        void Update()
        {
            var hunger = _playerStatsModule.GetHunger();
            var thirst = _playerStatsModule.GetThirst();

            _dehydrated.gameObject.SetActive(thirst <= 20 || PingPong);
            _starved.gameObject.SetActive(hunger <= 20 || PingPong);

            // Pulsing needs the stat to equal zero exactly; any value above zero and up to 20
            // gives a steady white icon.
            if (thirst == 0 || PingPong)
            {
                _dehydrated.color = GetWhiteColorWithAlpha(Mathf.PingPong(Time.time * OneParam, SecondParam) + ThirdParam);
            }
            else
            {
                _dehydrated.color = Color.white;
            }

            if (hunger == 0 || PingPong)
            {
                _starved.color = GetWhiteColorWithAlpha(Mathf.PingPong(Time.time * OneParam, SecondParam) + ThirdParam);
            }
            else
            {
                _starved.color = Color.white;
            }
        }

        public Color GetWhiteColorWithAlpha(float a)
        {
            var col = Color.white;
            col.a = a;
            return col;
        }
    }
}
