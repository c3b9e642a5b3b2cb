/*
 * Makes the pet stand upright, then hop 0.2 units up and back down from where it started while
 * tilting 20 degrees to alternate sides, looping until the timeout fires. The timeout, 3 to 5
 * seconds, snaps the pet back to its starting position and then finishes the behaviour through the
 * base class.
 */
using UnityEngine;
using System.Collections;

namespace FenleRel.PetBehaviourPrototype
{
	public class Dance : BehaviourBase
	{
		private Vector3 _initialPosition;
		
		public Dance(PetController controller) : base(controller)
		{
		}
		
		public override void Start()
		{
			_controller.agent.enabled = false;
			_controller.rigidBody.isKinematic = true;
 			_controller.throwable.enabled = true;
			_initialPosition = _controller.transform.position;
			_controller.StartCoroutine(DanceSequence());
			
			StartTimeout(Random.Range(3f, 5f));

			base.Start();
		}
		
		protected override void HandlePickNewBehaviourTimeout()
		{
			// The timeout can fire mid-hop, so the pet is put back at its recorded starting
			// position before the behaviour ends.
			_controller.transform.position = _initialPosition;
			base.HandlePickNewBehaviourTimeout();
		}

		private IEnumerator DanceSequence()
		{
		 	// Move and align to ground
		 	Quaternion targetRotation = Quaternion.FromToRotation(_controller.transform.up, Vector3.up) * _controller.transform.rotation;
		 	Vector3 targetPosition = _controller.transform.localPosition;

			_controller.StartCoroutine(Auto.MoveTo(_controller.transform, targetPosition, 0.5f, EaseType.QuadOut));
	  		// Only the rotation is awaited; the move runs alongside it for the same 0.5 seconds.
	  		yield return _controller.StartCoroutine(Auto.RotateTo(_controller.transform, targetRotation, 0.5f, EaseType.QuadOut));
 
			Vector3 jumpPosition = _initialPosition + new Vector3(0, 0.2f, 0);
			Quaternion initialRotation = _controller.transform.rotation;
			// The tilts are applied after initialRotation, so they roll the pet about its own
			// forward axis, whichever way it faces.
			Quaternion leftRotation = Quaternion.Euler(0, 0, 20);
			Quaternion rightRotation = Quaternion.Euler(0, 0, -20);
			bool isLeft = true;
 			
 			// Jump back and forth
			while (true)
			{
				if (isLeft)
				{
					_controller.StartCoroutine(Auto.RotateTo(_controller.transform, initialRotation * leftRotation, 0.5f, EaseType.QuadOut));
				}
				else
				{
					_controller.StartCoroutine(Auto.RotateTo(_controller.transform, initialRotation * rightRotation, 0.5f, EaseType.QuadOut));
				}

				// Each hop takes 0.25 seconds up and 0.25 seconds down, 0.5 seconds in all, which
				// matches the length of each tilt.
				yield return _controller.StartCoroutine(Auto.MoveTo(_controller.transform, jumpPosition, 0.25f, EaseType.QuadOut));
				yield return _controller.StartCoroutine(Auto.MoveTo(_controller.transform, _initialPosition, 0.25f, EaseType.QuadIn));
				isLeft = !isLeft;
			}
		}
	}
}
