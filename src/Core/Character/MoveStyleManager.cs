/*
 * Holds the current move style and feeds it to the animator's Sneak float as -1 for crouch, 0 for
 * walk and 1 for run. The value is damped over 1/_sens seconds, which is 0.2 with the default of
 * 5. The float is set only when the animator has that parameter.
 */
using UnityEngine;
using static Core.Character.FirstPersonHands.FirstPersonControl;

namespace Core.Character
{
    public class MoveStyleManager : MonoBehaviour
    {
        [SerializeField] private MoveStyle _moveStyle = MoveStyle.Walk;

        private Animator _anim;
        private float _style;
        private bool _containSneak;
        [SerializeField] 
        private float _sens = 5f;
        
        private void Start()
        {
            _anim = GetComponent<Animator>();
            _containSneak = AnimContainParam.ContainsParam(_anim, AnimatorHashes.Sneak);
        }

        public MoveStyle GetMoveStyle()
        {
            return _moveStyle;
        }
        
        /// <summary>
        /// Does not change _moveStyle; it only releases the Sit button when the style is not
        /// already Run.
        /// </summary>
        public void SetStyleToRun()
        {
            if(_moveStyle != MoveStyle.Run)
                CustomInput.CustomButton.AllButtons["Sit"].Release();
        }
        
        public void SetMoveStyle(MoveStyle moveStyle)
        {
            _moveStyle = moveStyle;
        }
        
        private void Update()
        {
            switch (_moveStyle)
            {
                case MoveStyle.Crouch:
                    _style = -1;
                    break;
                case MoveStyle.Walk:
                    _style = 0;
                    break;
                case MoveStyle.Run:
                    _style = 1;
                    break;
            }

            if (_containSneak)
                _anim.SetFloat(AnimatorHashes.Sneak, _style, 1 / _sens, Time.deltaTime);
        }
    }
}
