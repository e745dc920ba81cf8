// Stand-in for Unity's NavMeshAgent: no nav mesh, so no path is ever pending; the agent walks
// straight to its destination at its speed each frame, until it is within its stopping distance.
namespace UnityEngine.AI
{
    public partial class NavMeshAgent : MonoBehaviour
    {
        Vector3 m_Destination;

        public float speed = 3.5f;
        public float stoppingDistance;
        public bool updateRotation = true;
        public bool isStopped;
        public bool hasPath { get; private set; }
        public bool isPathStale => false;
        public bool pathPending => false;
        public Vector3 velocity { get; set; }

        public Vector3 destination
        {
            get => m_Destination;
            set => SetDestination(value);
        }

        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, m_Destination) : 0f;

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        void Update()
        {
            if (!hasPath || isStopped || remainingDistance <= stoppingDistance)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 next = Vector3.MoveTowards(transform.position, m_Destination, speed * Time.deltaTime);
            velocity = (next - transform.position) / Time.deltaTime;
            if (updateRotation && next != transform.position) transform.rotation = Quaternion.LookRotation(next - transform.position);
            transform.position = next;
        }
    }
}
