/*
 * Makes a trader face and gesture at the player. During IK it eases look-at weight toward 1 inside
 * _lookAtDistance and toward 0 outside. It fires Wave when the player enters that range and sets
 * HipHop back on when the player leaves.
 */
using UnityEngine;
namespace Core.Character.AI
{
    public class TraderAI : MonoBehaviour
    {
        [SerializeField]
        private Vector3 _lookAtOffset = Vector3.up;
        [SerializeField]
        private float _lookAtDistance = 10f;
        [SerializeField]
        private float _lookAtFOV = 0.5f;
        [SerializeField]
        private float _lookAtSense = 5f;

        private Transform _playerTrans;
        private Animator _anim;

        private float _lookAtWeight;
        private bool _isPlayerNear;

        void Start()
        {
            _playerTrans = GameObject.FindGameObjectWithTag("Player").transform;
            _anim = GetComponent<Animator>();
        }


        void OnAnimatorIK(int layerIndex)
        {

            bool isPlayerNearToggle = Vector3.SqrMagnitude(transform.position - _playerTrans.position) < _lookAtDistance * _lookAtDistance;

            // Closes a fraction of the gap each pass: with a 0.02 s frame and sense 5, it covers
            // 10%.
            _lookAtWeight = Mathf.Lerp(_lookAtWeight, !isPlayerNearToggle ? 0f : 1f, Time.deltaTime * _lookAtSense);

            if (isPlayerNearToggle && !_isPlayerNear)
            {
                _anim.SetTrigger("Wave");
                _anim.SetBool("HipHop", false);

            }
            if (!isPlayerNearToggle && _isPlayerNear)
            {
                _anim.SetBool("HipHop", true);
            }
            _isPlayerNear = isPlayerNearToggle;

            // Overall weight, then body 0.25, head 0.5, eyes 0.75 and clamp 1.
            _anim.SetLookAtWeight(_lookAtWeight, 0.25f, 0.5f, 0.75f, 1f);

            _anim.SetLookAtPosition(_playerTrans.position + Vector3.up * 0.7f);

        }
    }
}
