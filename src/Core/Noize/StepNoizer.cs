/*
 * Emits a noise, with a default radius of 15, every frame from LateUpdate unless the
 * FirstPersonControl on the same object is crouching; the command is built once in Awake.
 */
using Core.Character.FirstPersonHands;
using Core.Commands;
using UnityEngine;

namespace Core.Noize 
{
    public class StepNoizer : MonoBehaviour 
    {
        [SerializeField] private LayerMask _layers;
        [SerializeField] private float _radius = 15f;
        private ICommand _noizeCmd;
        
        private FirstPersonControl _firstPersonControl;
        
        private void Awake() 
        {
            _noizeCmd = CmdNoize.Get(transform, _radius, _layers);
        }

        private void Start()
        {
            // Must exist on this object, or LateUpdate throws.
            _firstPersonControl = GetComponent<FirstPersonControl>();
        }

        private void LateUpdate() {
            if (_firstPersonControl.CurrentMoveStyle != FirstPersonControl.MoveStyle.Crouch) {
                _noizeCmd.Execute();
            }
        }
    }
}
