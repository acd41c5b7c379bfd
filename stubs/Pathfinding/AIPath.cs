// Stand-in for A* Pathfinding Project's movement scripts: AIPath walks its object in a straight line to
// the AIDestinationSetter's target at maxSpeed while canMove, one step per frame.
using UnityEngine;

namespace Pathfinding
{
    public class AIBase : MonoBehaviour
    {
        public bool canMove = true;
        public float maxSpeed = 1f;

        public Vector3 velocity { get; private set; }

        public Vector3 desiredVelocity { get; private set; }

        private void Update()
        {
            var setter = GetComponent<AIDestinationSetter>();
            var position = transform.position;
            var destination = setter != null && setter.enabled && setter.target != null ? setter.target.position : position;
            var offset = destination - position;
            desiredVelocity = offset.sqrMagnitude > 0f ? offset.normalized * maxSpeed : Vector3.zero;
            if (!canMove || Time.deltaTime <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            var next = Vector3.MoveTowards(position, destination, maxSpeed * Time.deltaTime);
            velocity = (next - position) / Time.deltaTime;
            transform.position = next;
        }
    }

    public class AIPath : AIBase
    {
        public float rotationSpeed = 360f;
    }

    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;
    }
}
