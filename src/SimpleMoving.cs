/*
 * Moves its transform by the Vertical and Horizontal input axes and passes the resulting velocity
 * to every child CharacterMover and Animator. Each Update first measures how far the object moved
 * since the previous frame, converts that to local axes and divides it by speed. The movers
 * therefore receive the motion applied one frame earlier, and only then is this frame's input
 * movement applied.
 */
using Core.Character;
using UnityEngine;

public class SimpleMoving : MonoBehaviour
{
    [SerializeField] private float _speed = 3f;
    private CharacterMover[] _charMovers;
    private Animator[] _anims;
    private Transform _selfTrans;
    private Vector3 _oldPos;

    void Start()
    {
        _charMovers = GetComponentsInChildren<CharacterMover>();
        _anims = GetComponentsInChildren<Animator>();
        _selfTrans = transform;
    }

    void Update()
    {
        Vector2 dirVec = Vector2.zero;
        // Velocity is world displacement divided by frame time; in local space, x is strafe and z
        // is forward. For example, moving forward at 3 units per second with _speed 3 gives dirVec
        // (0, 1).
        Vector3 motion = (_selfTrans.position - _oldPos) / Time.deltaTime;
        Vector3 motionRelative = _selfTrans.InverseTransformDirection(motion);
        _oldPos = _selfTrans.position;
        dirVec.x = (motionRelative.x);
        dirVec.y = (motionRelative.z);
        dirVec /= _speed;
        Debug.Log(dirVec);
        for (int i = 0; i < _charMovers.Length; i++)
        {
            // The look target is a point 10 units ahead of the object and one unit up.
            _charMovers[i].SetMoveInputs(dirVec,
                _selfTrans.position + _selfTrans.forward * 10 + Vector3.up,
                true);
        }

        for (int i = 0; i < _anims.Length; i++)
        {
            // Animators get the configured speed, not the measured one.
            _anims[i].SetFloat(AnimatorHashes.MoveSpeed, _speed);
        }
        _selfTrans.position += _selfTrans.forward * _speed * Time.deltaTime * Input.GetAxis("Vertical");
        _selfTrans.position += _selfTrans.right * _speed * Time.deltaTime * Input.GetAxis("Horizontal");
    }
}
