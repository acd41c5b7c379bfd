/*
 * Component holding a character's serialized movement and attack settings for other components.
 */
using UnityEngine;

namespace Core.Character
{
    public class CharacterStats : MonoBehaviour
    {
        #region EDITOR FIELDS
        public MoveStats MoveStats;
        public AttackStats AttackStats;
        #endregion
    }
}
