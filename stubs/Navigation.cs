// Stand-in for the engine's navigation (UnityEngine.AI): there is no navigation mesh; an agent
// walks in a straight line to its destination at its speed in scaled time and stops there.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 destination;
        private bool hasDestination;

        public float speed = 3.5f;
        public float radius = 0.5f;
        public int avoidancePriority = 50;

        public bool hasPath => hasDestination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasDestination = true;
            return true;
        }

        /// <summary>Puts the agent at the position and clears its destination.</summary>
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasDestination = false;
            return true;
        }

        internal void Move(float deltaTime)
        {
            if (!hasDestination || !Runtime.Live(this))
            {
                return;
            }
            transform.position = Vector3.MoveTowards(transform.position, destination, speed * deltaTime);
            if (transform.position == destination)
            {
                hasDestination = false;
            }
        }
    }
}
