/*
 * Wanders the pet between random navmesh points and ends after a 3 to 5 second timeout set in
 * Start. Update runs each frame through the base loop and chooses a new destination whenever the
 * agent is idle on the navmesh.
 */
using UnityEngine;

namespace FenleRel.PetBehaviourPrototype
{
	public class RandomMotion : BehaviourBase
	{
		private Coroutine _pickNewBehaviourTimeout;

		public RandomMotion(PetController controller) : base(controller)
		{
		}

		public override void Start()
		{
			_controller.agent.enabled = true;
			_controller.rigidBody.isKinematic = true;
 			_controller.throwable.enabled = true;

			StartTimeout(Random.Range(3f, 5f));

			base.Start();
		}

		public override void Update()
		{
			if (!_isStarted || _controller == null)
			{
				return;
			}

			// A new target is chosen only once the agent has no path, so the current walk is never
			// cut short.
			if (_controller.agent.enabled && _controller.agent.isOnNavMesh && !_controller.agent.hasPath)
			{
				SetRandomLocation();
			}
		}

		private void SetRandomLocation()
		{
			float wanderSize = 1.5f;
			// The point is drawn within 1.5 units of the world origin and then snapped to the
			// navmesh within the same radius; if sampling fails, nothing is set and the next frame
			// tries again.
			Vector3 randomPoint = Random.insideUnitSphere * wanderSize;
			NavMeshHit navHit;
			if (NavMesh.SamplePosition(randomPoint, out navHit, wanderSize, 1))
			{
				_controller.PlayMovementSound();
				_controller.agent.SetDestination(navHit.position);
			}
		}
	}
}
