/*
 * Steers the pet's navmesh agent toward the controller's tracked toy every frame and plays a
 * movement sound every 2 seconds. After a random 2 to 8 seconds it switches to AttackNearestObject
 * if the toy is within that behaviour's reach; otherwise it draws a new delay. It finishes as soon
 * as the controller has no tracked toy.
 */
using UnityEngine;
using System.Collections;

namespace FenleRel.PetBehaviourPrototype
{
	public class FollowObject : BehaviourBase
	{
		private Coroutine _trackObjectSequence;
		private float _attackToyTime;

		public FollowObject(PetController controller) : base(controller)
		{
		}

		public override void Start()
		{
			_controller.agent.enabled = true;
			_controller.rigidBody.isKinematic = true;
 			_controller.throwable.enabled = true;

			_attackToyTime = Random.Range(2f, 8f);

			_trackObjectSequence = _controller.StartCoroutine(TrackObjectSequence ());

			base.Start();
		}

		public override void Stop ()
		{
			if (_trackObjectSequence != null)
			{
				_controller.StopCoroutine(_trackObjectSequence);
				_trackObjectSequence = null;
			}

			base.Stop();
		}
		
		private IEnumerator TrackObjectSequence()
		{
			float soundSeconds = 2;

			while (true)
			{
				if (_controller.trackedToy == null)
				{
					_controller.HandleBehaviourFinished();
					yield break;
				}
			
				// Countdown of frame time; for example, at 60 fps it reaches zero after about 120
				// frames, then resets to 2.
				soundSeconds -= Time.deltaTime;
				if (soundSeconds <= 0)
				{
					soundSeconds = 2;
					_controller.PlayMovementSound();
				}

				// Always update our destination, since our tracked toy may be moving around
				Vector3 targetPosition = _controller.trackedToy.attackTarget.position;
				NavMeshHit navHit;
				// Sampling within 2 units on area mask 1 keeps the destination on the navmesh; a
				// failed sample keeps the last destination.
				if (NavMesh.SamplePosition(targetPosition, out navHit, 2.0f, 1))
				{
					_controller.agent.SetDestination(navHit.position);
				}

				_attackToyTime -= Time.deltaTime;
				// The timer is not reset on the in-range branch, because that branch hands control
				// to the next behaviour.
				if (_attackToyTime <= 0)
				{
					// In Range
					if (Vector3.Distance(targetPosition, _controller.transform.position) <= AttackNearestObject.MAX_TOY_DISTANCE)
					{
						_controller.PickNewBehaviour(typeof(AttackNearestObject));
					}
					else
					{
						// Out of range: draw a new delay and check again when it runs out.
						_attackToyTime = Random.Range(2f, 8f);
					}
				}

				yield return null;
			}
		}
	}
}
