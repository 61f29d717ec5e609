// Stand-in for Unity's navigation: NavMeshAgent, NavMeshObstacle, ObstacleAvoidanceType. There is no nav mesh:
// an agent with a path walks its transform straight toward the destination.
namespace UnityEngine
{
	public enum ObstacleAvoidanceType
	{
		NoObstacleAvoidance = 0,
		LowQualityObstacleAvoidance = 1
	}

	/// <summary>Each frame, unless stopped or at speed 0, moves its transform toward the destination at speed (facing
	/// it when updateRotation), halts within stoppingDistance and on arrival stands on the destination and drops the
	/// path.</summary>
	public class NavMeshAgent : Behaviour
	{
		private Vector3? _destination;
		private bool _hasPath, _stopped;

		public float speed = 3.5f;
		public float stoppingDistance;
		public float radius = 0.5f;
		public int avoidancePriority = 50;
		public bool updatePosition = true;
		public bool updateRotation = true;
		public ObstacleAvoidanceType obstacleAvoidanceType;

		/// <summary>The last destination set (the agent's position if none was).</summary>
		public Vector3 destination
		{
			get { return _destination ?? transform.position; }
		}

		public bool hasPath { get { return _hasPath; } }

		public bool SetDestination(Vector3 target)
		{
			_destination = target;
			_hasPath = true;
			return true;
		}

		/// <summary>Halts movement along the path, keeping it.</summary>
		public void Stop() { _stopped = true; }
		public void Resume() { _stopped = false; }
		public void ResetPath() { _hasPath = false; }

		/// <summary>Moves to position at once and drops the path.</summary>
		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			_hasPath = false;
			return true;
		}

		public void Move(Vector3 offset)
		{
			if (updatePosition) transform.position = transform.position + offset;
		}

		protected internal override void EngineTick()
		{
			if (!_hasPath || _stopped) return;
			Vector3 pos = transform.position, target = _destination.Value, to = target - pos;
			float dist = to.magnitude;
			if (dist <= 1e-3f) { if (updatePosition) transform.position = target; _hasPath = false; return; }
			if (dist <= stoppingDistance || speed <= 0f) return;
			if (updateRotation)
			{
				Vector3 flat = new Vector3(to.x, 0f, to.z);
				if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
			}
			if (!updatePosition) return;
			float step = speed * Time.deltaTime;
			if (dist - step <= stoppingDistance && stoppingDistance > 0f) step = dist - stoppingDistance;
			transform.position = Vector3.MoveTowards(pos, target, step);
			if (stoppingDistance <= 0f && (target - transform.position).sqrMagnitude <= 1e-6f) { transform.position = target; _hasPath = false; }
		}
	}

	/// <summary>Marks an object agents steer around; only its enabled switch is used.</summary>
	public class NavMeshObstacle : Behaviour { }
}
