/*
 * Shows a health bar, a name and floating damage numbers for the enemy hit most recently. Static
 * Notify and ShowPanel write into the DamageInfo of the single registered instance. Update reads
 * that data each frame. It hides everything after _secondsToShow seconds or once health reaches
 * zero. Otherwise it eases the front bar toward the target and, after a half-second delay, the
 * background bar too. Floating numbers come from a pool of copies of _fadeOutObject, and all of
 * them are deactivated when the panel hides.
 */
using SimpleUI.Inventory;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class DamageShower : MonoBehaviour
    {
        [SerializeField] private GameObject _container;
        [SerializeField] private Text _enemyName;
        [SerializeField] private Image _enemyHealth;
        [SerializeField] private Image _backgroundEnemyHealth;
        [SerializeField] private GameObject _fadeOutObject;

        [SerializeField] private float _secondsToShow = 3f;

        /// <summary>
        /// Set in Awake, so the last DamageShower to wake is the one used; the static calls do
        /// nothing until one has woken.
        /// </summary>
        private static DamageShower _instance;

        private DamageInfo _currentInfo;

        private List<GameObject> _countObjPool = new List<GameObject>();

        private void Awake()
        {
            _instance = this;
            _container.SetActive(false);
            _enemyHealth.fillAmount = 1;
        }

        public static void Notify(string name, float currentHP, float maxHP, float damage, EnemyType typeOfEnemy)
        {
            if (_instance == null)
                return;

            _instance._currentInfo.NameOfEnemy = name;
            _instance._currentInfo.TargetNormalizedHp = currentHP / maxHP;
            _instance._currentInfo.DamageDone = damage;
            _instance._currentInfo.TimeStartShow = Time.time;
            _instance._currentInfo.BackgroundHelathDelayStart = Time.time;
            _instance._currentInfo.TypeOfEnemy = typeOfEnemy;
            // The background bar jumps to the health before the hit. With maxHP 100, currentHP 60
            // and damage 15 it becomes 0.75, then drains toward 0.6 after the delay, showing the
            // chunk just lost.
            _instance._backgroundEnemyHealth.fillAmount = (currentHP / maxHP) + (damage / maxHP);

            if (damage > 0)
            {
                _instance.ShowDamageCounter((int)damage);
            }
        }

        /// <summary>
        /// Unlike Notify, this leaves DamageDone and the background delay untouched and spawns no
        /// number, so it only refreshes the target and restarts the visibility timer.
        /// </summary>
        public static void ShowPanel(string name, float normalizedHp, EnemyType typeOfEnemy)
        {
            if (_instance == null)
                return;

            _instance._currentInfo.NameOfEnemy = name;
            _instance._currentInfo.TargetNormalizedHp = normalizedHp;
            _instance._currentInfo.TimeStartShow = Time.time;
            _instance._currentInfo.TypeOfEnemy = typeOfEnemy;
        }

        private void ShowDamageCounter(int damage)
        {
            GameObject obj;
            // Reuses any inactive pooled object; only when every pooled object is still active
            // does it instantiate a new one under the health bar and add it to the pool.
            if (!_countObjPool.Exists(x => !x.activeInHierarchy))
            {
                obj = GameObject.Instantiate(_fadeOutObject, _enemyHealth.transform, false);
                _instance._countObjPool.Add(obj);
            }
            else
            {
                obj = _instance._countObjPool.Find(x => !x.activeInHierarchy);
                obj.SetActive(true);
            }

            var rectTransform = obj.GetComponent<RectTransform>();
            // Places the number at the edge of the remaining health. On a 200-unit-wide bar with
            // target 0.3 it sits at x = 60 and keeps the y it already has.
            var anchorX = _enemyHealth.rectTransform.rect.width * _currentInfo.TargetNormalizedHp;
            var anchorY = obj.GetComponent<RectTransform>().anchoredPosition.y;
            rectTransform.anchoredPosition = new Vector2(anchorX, anchorY);

            var text = string.Format("<color=#FEAE4E>-{0}", damage);
            obj.GetComponent<FadeOutText>().ShowAndFadeText(text);
        }

        private void DisableCountObjPool()
        {
            for (int i = 0; i != _countObjPool.Count; i++)
            {
                _countObjPool[i].SetActive(false);
            }
        }

        private void Update()
        {
            // A target of zero or below hides the panel at once, even inside the show window.
            if (Time.time - _currentInfo.TimeStartShow > _secondsToShow || _currentInfo.TargetNormalizedHp <= 0)
            {
                _container.SetActive(false);
                DisableCountObjPool();
                return;
            }
            else
            {
                _container.SetActive(true);
            }

            _enemyName.text = _currentInfo.NameOfEnemy;
            // Lerping by deltaTime * 5 each frame closes about that fraction of the remaining gap,
            // so the bar eases in quickly at first and slows as it nears the target.
            _enemyHealth.fillAmount = Mathf.Lerp(_enemyHealth.fillAmount, _currentInfo.TargetNormalizedHp, Time.deltaTime * 5);
            // The background bar holds its jumped value for 0.5 s after Notify before easing;
            // ShowPanel does not restart this delay.
            if (Time.time - _currentInfo.BackgroundHelathDelayStart > 0.5f)
            {
                _backgroundEnemyHealth.fillAmount = Mathf.Lerp(_backgroundEnemyHealth.fillAmount, _currentInfo.TargetNormalizedHp, Time.deltaTime * 5);
            }

            _enemyHealth.color = _currentInfo.TypeOfEnemy != EnemyType.Aggressive ? RaftColors.Yellow : RaftColors.Red;
        }
    }
}
