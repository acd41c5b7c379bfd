/*
 * On request, sets the object's world rotation to a fixed configured Euler angle.
 */
using UnityEngine;

namespace Core.Building
{
    public class PermanentRotation : MonoBehaviour
    {
        [SerializeField] private Vector3 _permanentAngle;

        public void SetAngle()
        {
            transform.eulerAngles = _permanentAngle;
        }
    }
}
