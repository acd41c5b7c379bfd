/*
 * Each frame, tints five equipment icons by how much durability they have left, and shows their
 * container only if at least one icon is yellow or red. For the armour slots, the fraction is
 * current durability divided by the item's maximum. Empty armour slots stay white. The weapon's
 * fraction comes straight from the equipment module. GetColor also sets the shared flag
 * _anyYellowoOrRed as a side effect, so Update must clear that flag before tinting. The module is
 * fetched once in Start from the shared-logic singleton, so Update relies on Start having run
 * first.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class BodyStatusShower : MonoBehaviour
    {
        [SerializeField] 
        private GameObject _imagesContainer;
        [SerializeField] 
        private Image _head, _boots, _pants, _body, _weapon;


        /// <summary>
        /// Colour channels are given in the 0 to 1 range.
        /// </summary>
        private readonly Color _yellowColor = new Color(0.99609375f, 0.66015625f, 0.09375f);
        private readonly Color _redColor = new Color(0.87890625f, 0.1953125f, 0.1015625f);
        
        /// <summary>
        /// Above 0.5 gives white; 0.25 up to 0.5 gives yellow; below 0.25 gives red. For example,
        /// 30/100 = 0.3 gives yellow, 0.5 exactly gives yellow, and 20/100 = 0.2 gives red.
        /// </summary>
        private Color GetColor(float durability)
        {
            if (durability > 0.5f)
            {
                return RaftColors.White;
            }
            if (durability >= 0.25f)
            {
                _anyYellowoOrRed = true;
                return _yellowColor;
            }
            else
            {
                _anyYellowoOrRed = true;
                return _redColor;
            }
        }
        private EquipmentModule _equipmentModule;
            
        void Start()
        {
            _equipmentModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();
        }

        private bool _anyYellowoOrRed;
        
        void Update()
        {
            // The flag is reset first because GetColor only ever sets it to true.
            _anyYellowoOrRed = false;
            
            
            var equip = _equipmentModule.GetInfo();

            // The cast to float forces floating-point division; with integers, 30/100 would give 0
            // and every damaged item would show red.
            _head.color = !equip.GetEquip(EquipType.helm).IsEmpty()
                ? GetColor(equip.GetEquip(EquipType.helm).Durability /
                           (float)((IDurabityble)equip.GetEquip(EquipType.helm).Item).GetDurability())
                : RaftColors.White;
            
            _boots.color = !equip.GetEquip(EquipType.boots).IsEmpty()
                ? GetColor(equip.GetEquip(EquipType.boots).Durability /
                           (float)((IDurabityble)equip.GetEquip(EquipType.boots).Item).GetDurability())
                : RaftColors.White;
            
            _pants.color = !equip.GetEquip(EquipType.pants).IsEmpty()
                ? GetColor(equip.GetEquip(EquipType.pants).Durability /
                           (float)((IDurabityble)equip.GetEquip(EquipType.pants).Item).GetDurability())
                : RaftColors.White;
            
            _body.color = !equip.GetEquip(EquipType.shirt).IsEmpty()
                ? GetColor(equip.GetEquip(EquipType.shirt).Durability /
                           (float)((IDurabityble)equip.GetEquip(EquipType.shirt).Item).GetDurability())
                : RaftColors.White;

            
            // The weapon has no empty-slot check, so its colour always goes through GetColor.
            _weapon.color = GetColor(_equipmentModule.GetMainWeaponDurabilityNormalized());



            _imagesContainer.SetActive(_anyYellowoOrRed);
        }
    }
}
