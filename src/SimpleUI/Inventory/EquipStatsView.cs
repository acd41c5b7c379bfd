/*
 * Shows the player's four equipment stats (attack, armor, movement speed, attack speed) and
 * briefly highlights any that change. Start caches the equipment module, the starting stat values
 * and the resting text and icon colours. Update then polls the module every frame, compares each
 * value with the one cached on the previous frame, and calls DoThings for each stat that moved.
 * DoThings tints the row green or red, pulses its icon, and restores the resting colours when the
 * pulse ends. The text fields are rewritten every frame whether or not anything changed.
 */
using ConcreteSharedLogic.src.Items;
using DG.Tweening;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ConcreteSharedLogic.src;

namespace SimpleUI.Inventory
{
    public class EquipStatsView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _attack;
        [SerializeField]
        private TextMeshProUGUI _armor;
        [SerializeField]
        private TextMeshProUGUI _playerSpeed;
        [SerializeField]
        private TextMeshProUGUI _attackSpeed;

        [SerializeField]
        private Image _attackImage;
        [SerializeField]
        private Image _armorImage;
        [SerializeField]
        private Image _playerSpeedImage;
        [SerializeField]
        private Image _attackSpeedImage;

        /// <summary>
        /// Peak scale of the icon pulse. TimeToScale is the time to grow to it and
        /// TimeToReturnScale the time to shrink back to 1, so the default pulse lasts 0.6 s.
        /// </summary>
        public Vector3 ScaleValue = new Vector3(1.3f, 1.3f, 1.3f);
        public float TimeToScale = 0.3f;
        public float TimeToReturnScale = 0.3f;
        /// <summary>
        /// Base added to the raw speed stat before it is displayed and compared; a raw stat of 15
        /// is shown as 75.
        /// </summary>
        private readonly int _defaultUISpeed = 60;

        private EquipmentModule _equipmentModule;
        /// <summary>
        /// Resting colours, read only from the attack icon and attack text in Start, and used to
        /// restore all four rows after a pulse.
        /// </summary>
        private Color _cachedTextColor;
        private Color _cachedImageColor;

        /// <summary>
        /// Values from the previous frame. Each one is overwritten after its comparison, so a
        /// change highlights only once.
        /// </summary>
        private float _cachedAttack;
        private int _cachedArmor;
        private int _cachedPlayerSpeed;
        private float _cachedAttackSpeed;
        
        /// <summary>
        /// Must run before the first Update, because Update reads _equipmentModule without a null
        /// check.
        /// </summary>
        private void Start()
        {
            _cachedImageColor = _attackImage.color;
            _cachedTextColor = _attack.color;
            _equipmentModule = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();

            _cachedAttack = _equipmentModule.GetAttackStat();
            _cachedArmor = _equipmentModule.GetArmorStat();
            _cachedPlayerSpeed = _equipmentModule.GetPlayerSpeedStat();
            _cachedAttackSpeed = _equipmentModule.GetAttackSpeedStat();
        }

        private void Update()
        {
            var attack = _equipmentModule.GetAttackStat();
            var armor = _equipmentModule.GetArmorStat();
            // The UI offset is applied here, so the cached speed holds the displayed value from
            // the second frame onward.
            var playerSpeed = _defaultUISpeed + _equipmentModule.GetPlayerSpeedStat();
            var atackSpeed = _equipmentModule.GetAttackSpeedStat();

            // CompareTo returns a positive value for a rise and a negative one for a drop. For
            // example, attack going from 10 to 12 gives 1 and a green flash, and 12 to 10 gives -1
            // and a red flash.
            var attackComparer = attack.CompareTo(_cachedAttack);
            if (attackComparer != 0)
            {
                DoThings(
                    attackComparer,
                    _attackImage,
                    _attack);
            }
            // Stored even when nothing changed, so the next frame compares against this frame.
            _cachedAttack = attack;

            var armorComparer = armor.CompareTo(_cachedArmor);
            if (armorComparer != 0)
            {
                DoThings(
                    armorComparer,
                    _armorImage,
                    _armor);
            }
            _cachedArmor = armor;

            var playerSpeedComparer = playerSpeed.CompareTo(_cachedPlayerSpeed);
            if (playerSpeedComparer != 0)
            {
                DoThings(
                    playerSpeedComparer,
                    _playerSpeedImage,
                    _playerSpeed);
            }
            _cachedPlayerSpeed = playerSpeed;

            var attackSpeedComparer = atackSpeed.CompareTo(_cachedAttackSpeed);
            if (attackSpeedComparer != 0)
            {
                DoThings(
                    attackSpeedComparer,
                    _attackSpeedImage,
                    _attackSpeed);
            }
            _cachedAttackSpeed = atackSpeed;

            // Written every frame through the string caches rather than only on change.
            _attack.text = IntToStringCacher.GetString(attack);
            _armor.text = IntToStringCacher.GetString(armor);
            _playerSpeed.text = IntToStringCacher.GetString(playerSpeed);
            _attackSpeed.text = FloaToStringCacher.GetString(atackSpeed);
        }

        /// <summary>
        /// comparer only needs its sign: positive means the stat rose and is shown in green,
        /// otherwise red. Zero never reaches this method, because Update filters it out.
        /// </summary>
        private void DoThings(int comparer, Image image, TextMeshProUGUI text)
        {
            var color = comparer > 0 ? RaftColors.Green : RaftColors.Red;

            image.color = color;
            text.color = color;
            
            // Restarts tweens already on this icon's transform before the new scale tween is
            // queued.
            image.transform.DORestart();
            // The colour reset is nested in the completion of the shrink-back tween, so the tint
            // lasts for the whole grow-and-return pulse.
            image.transform.DOScale(ScaleValue, TimeToScale).OnComplete(() =>
            {
                image.transform.DOScale(Vector3.one, TimeToReturnScale).OnComplete(() =>
                    {
                        image.color = _cachedImageColor;
                        text.color = _cachedTextColor;
                    });
            });

        }
    }
}
