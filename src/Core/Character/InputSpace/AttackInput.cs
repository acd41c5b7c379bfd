/*
 * Reads the configured button, "Fire1" by default, from the CustomButton registry and reports
 * whether it is held, keeping the result in _isAttack.
 */
using System;
using UnityEngine;

namespace Core.Character.InputSpace
{
    [Serializable]
    public class AttackInput
    {
        [SerializeField]
        private string _attackInput = "Fire1";
        
        private bool _isAttack;

        public void SetInputs(out bool isAttack)
        {
            _isAttack = CustomInput.CustomButton.AllButtons[_attackInput].GetButton();
            isAttack = _isAttack;
        }
    }
}
