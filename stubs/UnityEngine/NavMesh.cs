// Stand-in for Unity's navigation (the Unity engine cannot be had here): NavMeshAgent, NavMesh and NavMeshHit.
// Plain: the walkable surface is a flat floor at the agent's own height, so an enabled agent walks straight toward
// its destination across it at its speed, and NavMesh.SamplePosition answers the point itself (or, when the host
// bounds the walkable area, its nearest point there, and fails beyond maxDistance).
namespace UnityEngine
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The walkable area as the host bakes it; unbounded when null, as a fresh scene sets it.</summary>
        public static Bounds? walkableArea;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            Vector3 nearest = sourcePosition;
            if (walkableArea.HasValue)
            {
                Vector3 lo = walkableArea.Value.min;
                Vector3 hi = walkableArea.Value.max;
                nearest = new Vector3(Mathf.Clamp(nearest.x, lo.x, hi.x), Mathf.Clamp(nearest.y, lo.y, hi.y), Mathf.Clamp(nearest.z, lo.z, hi.z));
                if (Vector3.Distance(nearest, sourcePosition) > maxDistance)
                {
                    return false;
                }
            }
            hit.position = nearest;
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        /// <summary>Closer than this to the destination counts as there: the path ends.</summary>
        private const float ArrivedDistance = 0.001f;

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;

        private float _baseOffset;
        private bool _hasPath;
        private Vector3 _destination;
        private Vector3 _velocity;
        private float _remainingDistance;
        private int _frame;

        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public bool hasPath { get { return _hasPath && !WasOff(); } }
        public Vector3 velocity { get { return WasOff() ? Vector3.zero : _velocity; } }

        /// <summary>The distance across the floor to the destination, as it was last measured.</summary>
        public float remainingDistance { get { return _remainingDistance; } }

        /// <summary>The height of the agent's transform above the floor; a change lifts or lowers an agent that is on it.</summary>
        public float baseOffset
        {
            get { return _baseOffset; }
            set
            {
                if (isOnNavMesh)
                {
                    transform.position += Vector3.up * (value - _baseOffset);
                }
                _baseOffset = value;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                return false;
            }
            _destination = target;
            _hasPath = true;
            _frame = Time.frameCount;
            _remainingDistance = FlatDistance();
            return true;
        }

        private float FlatDistance()
        {
            Vector3 toTarget = _destination - transform.position;
            toTarget.y = 0f;
            return toTarget.magnitude;
        }

        /// <summary>
        /// Whether the agent missed a frame's update since it last walked or got its path, i.e. was disabled or
        /// inactive: in Unity that drops the path.
        /// </summary>
        private bool WasOff()
        {
            return Time.frameCount - _frame > 1;
        }

        /// <summary>
        /// Walks toward the destination at speed, facing the way it walks. It stops within the stopping distance
        /// (keeping its path) and drops the path once it stands on the destination.
        /// </summary>
        internal override void EngineUpdate(float deltaTime)
        {
            if (WasOff())
            {
                _hasPath = false;
            }
            _frame = Time.frameCount;
            _velocity = Vector3.zero;
            if (!_hasPath)
            {
                return;
            }
            Vector3 toTarget = _destination - transform.position;
            toTarget.y = 0f;
            float distance = toTarget.magnitude;
            if (distance > stoppingDistance && distance > ArrivedDistance && deltaTime > 0f)
            {
                Vector3 step = toTarget / distance * Mathf.Min(speed * deltaTime, distance);
                transform.position += step;
                transform.rotation = Quaternion.LookRotation(toTarget);
                _velocity = step / deltaTime;
                distance = FlatDistance();
            }
            _remainingDistance = distance;
            if (distance <= ArrivedDistance)
            {
                _hasPath = false;
            }
        }
    }
}
