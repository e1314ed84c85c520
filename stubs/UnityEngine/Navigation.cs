// Stand-in for UnityEngine navigation (Unity 5.4 API, still in namespace UnityEngine): NavMeshAgent, NavMeshPath,
// NavMeshPathStatus, OffMeshLink, OffMeshLinkData. Plain: there is no nav mesh; the agent keeps its destination and
// settings and does not move (Warp places the transform); every path is complete; the agent is never on a link.
namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public sealed class NavMeshPath
	{
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
	}

	public sealed class OffMeshLink : Behaviour
	{
		public bool activated = true;
	}

	public struct OffMeshLinkData
	{
		public Vector3 endPos { get; internal set; }
		public OffMeshLink offMeshLink { get; internal set; }
	}

	public sealed class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float angularSpeed = 120f;
		public float acceleration = 8f;
		public bool autoTraverseOffMeshLink = true;
		public bool updatePosition = true;
		public bool updateRotation = true;
		public Vector3 velocity;
		private Vector3 target;
		private bool hasTarget;

		public Vector3 destination { get { return hasTarget ? target : transform.position; } set { SetDestination(value); } }
		public Vector3 desiredVelocity { get { return Vector3.zero; } }
		public bool isOnOffMeshLink { get { return false; } }
		public OffMeshLinkData currentOffMeshLinkData { get { return new OffMeshLinkData(); } }

		public bool SetDestination(Vector3 target) { this.target = target; hasTarget = true; return true; }
		public void ResetPath() { hasTarget = false; }
		public void Stop() { velocity = Vector3.zero; }
		public void Resume() { }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; hasTarget = false; return true; }

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}
}
