/*
 * Picks the closest attackable toy within reach, turns the pet to face it, launches the pet at it
 * with a physics impulse and waits for it to come to rest on the ground before telling the
 * controller the behaviour is finished. Start switches off navigation and grabbing and runs the
 * sequence as a coroutine on the controller. Stop cancels that coroutine if it is still running.
 * If no toy qualifies, the behaviour finishes at once.
 */
using UnityEngine;
using System.Collections;

namespace FenleRel.PetBehaviourPrototype
{
	/// <summary>
	/// Attack nearest toy
	/// </summary>
	public class AttackNearestObject : BehaviourBase
	{
		/// <summary>
		/// Public so FollowObject can use the same reach when deciding whether to switch to this
		/// behaviour.
		/// </summary>
		public const float MAX_TOY_DISTANCE = 1.5f;

		private const float ATTACK_FORCE = 5;
		/// <summary>
		/// Speed below which the pet may count as settled, if it is also within 0.2 units of the
		/// ground.
		/// </summary>
		private const float SETTLED_VELOCITY = 0.5f;

		private Coroutine _attackNearestObjectSequence;

		public AttackNearestObject(PetController controller) : base(controller)
		{
		}

		public override void Start()
		{
			// The body stays kinematic while the pet rotates and is released to physics only just
			// before the impulse.
			_controller.agent.enabled = false;
			_controller.rigidBody.isKinematic = true;
 			_controller.throwable.enabled = false;

			_attackNearestObjectSequence = _controller.StartCoroutine(AttackNearestObjectSequence());

			base.Start();
		}

		public override void Stop ()
		{
			// The handle is null if the sequence already ran to its end, so StopCoroutine is
			// skipped then.
			if (_attackNearestObjectSequence != null)
			{
				_controller.StopCoroutine(_attackNearestObjectSequence);
				_attackNearestObjectSequence = null;
			}

			base.Stop();
		}

		/// <summary>
		/// Finds the nearest toy and rolls at it
		/// </summary>
		private IEnumerator AttackNearestObjectSequence()
		{
			// Acquire nearest toy
			ToyBase nearestToy = null;

			ToyBase[] toys = Object.FindObjectsOfType<ToyBase>();
			float smallestDistance = float.MaxValue;

			foreach (ToyBase toy in toys)
			{
				if (toy.canBeAttacked)
				{
					// Toys flagged onlyAttackIfHeld qualify only while attached to a hand.
					if (!toy.onlyAttackIfHeld || (toy.onlyAttackIfHeld && toy.isAttachedToHand))
					{
						float distance = Vector3.Distance(_controller.transform.position, toy.attackTarget.position);
						// Both tests are strict: a toy exactly 1.5 units away is skipped, and on
						// equal distances the toy found first is kept.
						if (distance < MAX_TOY_DISTANCE && distance < smallestDistance)
						{
							if (toy.checkForVisibility)
							{
								// Distance is measured to attackTarget, but the visibility ray
								// aims at the toy's transform.
								Vector3 targetDirection = toy.transform.position - _controller.transform.position;
								RaycastHit hitInfo;
								// Visible only if the first thing hit within range is this toy.
								if (Physics.Raycast(_controller.transform.position, targetDirection, out hitInfo, MAX_TOY_DISTANCE) && hitInfo.collider.gameObject.GetComponent<ToyBase>() == toy)
								{
									smallestDistance = distance;
									nearestToy = toy;
								}
							}
							else
							{
								smallestDistance = distance;
								nearestToy = toy;
							}
						}
					}
				}
			}

			if (nearestToy != null)
			{
				Vector3 aimDirection = (nearestToy.attackTarget.position - _controller.transform.position).normalized;

				// Rotate to point at nearest toy
				Quaternion targetRotation = Quaternion.LookRotation(aimDirection);
				yield return _controller.StartCoroutine(Auto.RotateTo(_controller.transform, targetRotation, 0.25f, EaseType.QuadOut));

				_controller.rigidBody.isKinematic = false;
				_controller.rigidBody.AddForce(aimDirection * ATTACK_FORCE, ForceMode.Impulse);

				_controller.PlayDistressSound();

				// Wait for pet to settle again
				yield return new WaitForSeconds(0.1f);
				// If the downward ray hits nothing within 10 units, settled stays false and the
				// loop keeps polling every frame.
				bool settled = false;
				while (!settled)
				{
					// Settled once slower than 0.5 and on the ground.
					if (_controller.rigidBody.velocity.magnitude < SETTLED_VELOCITY)
					{
						RaycastHit hitInfo;
						if (Physics.Raycast(_controller.transform.position, Vector3.down, out hitInfo, 10))
						{
							settled = hitInfo.distance < 0.2f;
						}
					}
					yield return null;
				}

				// The controller is told the behaviour finished whether or not a toy was found.
				_controller.HandleBehaviourFinished();
			}
			else
			{
				_controller.HandleBehaviourFinished();
			}

			// Cleared here so a later Stop does not try to stop a sequence that has already
			// finished.
			_attackNearestObjectSequence = null;

			yield return null;
		}
	}
}
