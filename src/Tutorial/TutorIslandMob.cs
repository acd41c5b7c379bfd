using UnityEngine;
namespace Tutorial
{
    public class TutorIslandMob : MonoBehaviour
    {
        public float Health;
    }
}
