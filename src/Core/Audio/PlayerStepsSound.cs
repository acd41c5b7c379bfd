/*
 * Loops a footstep sound group on the player while it moves and stops it while it stands still.
 * Each frame the movement source depends on whether the AIPath component is enabled: with
 * pathfinding on, its desired velocity is tested, otherwise the CharacterMover's move input.
 * Movement means a squared length above Mathf.Epsilon, so any nonzero input counts.
 */
using Core.Character;
using DarkTonic.MasterAudio;
using Pathfinding;
using UnityEngine;

namespace Core.Audio
{
    [RequireComponent(typeof(AIPath), typeof(CharacterMover))]
    public class PlayerStepsSound : MonoBehaviour
    {
        [SerializeField]
        private SoundData _soundData;

        private AIPath _navMesh;
        private CharacterMover _mover;
        private bool _isPlayerMoves;

        private void Start()
        {
            _mover = GetComponent<CharacterMover>();
            _navMesh = GetComponent<AIPath>();
        }

        private void Update()
        {
            _isPlayerMoves = !_navMesh.enabled ? IsPlayerMoves(_mover.GetMoveInput()) : IsPlayerMoves(_navMesh.desiredVelocity);
            UpdateSound(_isPlayerMoves);
        }

        private static bool IsPlayerMoves(Vector3 vector)
        {
            return IsPlayerMoves(vector.sqrMagnitude);
        }

        private static bool IsPlayerMoves(Vector2 vector)
        {
            return IsPlayerMoves(vector.sqrMagnitude);
        }
        
        private static bool IsPlayerMoves(float sqrMagnitude)
        {
            return sqrMagnitude > Mathf.Epsilon;
        }

        private void UpdateSound(bool play)
        {
            if (play)
            {
                // Starting only when the group is not already playing on this transform keeps one
                // loop running instead of restarting the sound every frame of movement.
                if(MasterAudio.IsTransformPlayingSoundGroup(_soundData.Name, transform) == false)
                    MasterAudio.PlaySound3DAtTransform(_soundData.Name, transform);
            }
            else
            {
                // Runs every idle frame, so the stop request repeats even when nothing is playing.
                MasterAudio.StopSoundGroupOfTransform(transform, _soundData.Name);
            }
        }
    }
}
