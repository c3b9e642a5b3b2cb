using System.Collections;
using UnityEngine;

/// <summary>
/// Walks the creature back to its panel's jump point, then turns it toward the spawn point and
/// jumps it into the nest. Stuck detection runs only once the remaining distance is within stopping
/// distance.
/// </summary>
public class ReturnToCageMovementBehaviour : MovementBehaviourBase {
	private Coroutine _stuckTimerCoroutine;
	private Coroutine _jumpCoroutine;
	
	private float _lastRemainingDistance;
	
	public ReturnToCageMovementBehaviour(Mutato mutato) : base(mutato) {
		_agent.speed = 0.5f;
		_agent.angularSpeed = 1200f;
		_agent.acceleration = 15f;
		_agent.stoppingDistance = 0.25f;
	}

	public override void Play() {
		base.Play();
	}
	
	public override void Stop() {
		base.Stop();

		if (_stuckTimerCoroutine != null) {
			_mutato.StopCoroutine(_stuckTimerCoroutine);
			_stuckTimerCoroutine = null;
		}

		if (_jumpCoroutine != null) {
			_mutato.StopCoroutine(_jumpCoroutine);
			_jumpCoroutine = null;
		}
	}
	
	public override void Update() {
		base.Update();

		if (!isPlaying) {
			return;
		}
		
		if (_isUprighting) {
			return;
		}
		
		// If... for some reason the agent doesn't have a path.. Give it one pronto.
		if (_agent.enabled && !_agent.hasPath) {
			NavMeshHit hit;
			NavMesh.SamplePosition(_mutato.mutatoPanelData.mutatoPanel.jumpPoint.position, 
				out hit, 
				25f, 
				NavMesh.AllAreas
			);
			
			if (_mutato.data.isFlying) {
				_targetAltitude = Random.Range(0.25f, 1.5f);
			}
			
			_agent.SetDestination(hit.position);
		} 
		// Here we're checking if you might be stuck by looking at the remaining distance
		else if (_agent.enabled && _agent.isOnNavMesh && _agent.remainingDistance <= _agent.stoppingDistance) {
			if (!_agent.hasPath || _agent.velocity.sqrMagnitude == 0f) {
				// Stop the agent from walking by disabling it
				_agent.enabled = false;

				// If we're quite away from our panel, give it a secon to maybe find another way...
				if (Vector3.Distance(_mutato.transform.position, _mutato.mutatoPanelData.spawnPoint.position) > 4) {
					if (_stuckTimerCoroutine == null) {
						_stuckTimerCoroutine = _mutato.StartCoroutine(HandleStuckTimer());
					}
				} else {
					_jumpCoroutine = _mutato.StartCoroutine(JumpToSpawnPoint());
				}
			} 
			else {
				// Still moving near the goal but making no progress. Start the one-second timer
				// once, and cancel it as soon as progress resumes.
				if (Mathf.Abs(_agent.remainingDistance - _lastRemainingDistance) < 0.02f) {
					
					if (_stuckTimerCoroutine == null) {
						_stuckTimerCoroutine = _mutato.StartCoroutine(HandleStuckTimer());
					}
				} else if (_stuckTimerCoroutine != null) {
					_mutato.StopCoroutine(_stuckTimerCoroutine);
					_stuckTimerCoroutine = null;
				}

				// Read next frame to tell a stalled agent from a moving one. A change under 0.02
				// per frame counts as stalled.
				_lastRemainingDistance = _agent.remainingDistance;
			}
		}
	}
	
	private IEnumerator HandleStuckTimer() {
		yield return new WaitForSeconds(1f);
		// The agent is disabled before jumping so it can't steer the creature during the rotation
		// and the jump animation.
		_agent.enabled = false;
		_jumpCoroutine = _mutato.StartCoroutine(JumpToSpawnPoint());
		_stuckTimerCoroutine = null;
	}

	private IEnumerator JumpToSpawnPoint() {
		// A jump started straight from Update can leave the stuck timer running. Stopping it here
		// keeps a second jump from starting.
		if (_stuckTimerCoroutine != null) {
			_mutato.StopCoroutine(_stuckTimerCoroutine);
			_stuckTimerCoroutine = null;
		}

		_mutato.GetComponent<Rigidbody>().isKinematic = true;
		_mutato.GetComponent<Throwable>().Disable();
		
		// We want to jump to the spawn point but don't want to aim at the nest.. where does it go?
		// The mutato will always try to go for the center of the nest and so that's a weird aim. .We should
		// aim at the ground beside it. So. I did this:
		var spawnPointGroundPosition = new Vector3(
			_mutato.mutatoPanelData.spawnPoint.position.x, 
			_mutato.transform.position.y, 
			_mutato.mutatoPanelData.spawnPoint.position.z
		);
		
		var aimDirection = (spawnPointGroundPosition - _mutato.transform.position).normalized;
		var targetRotation = Quaternion.LookRotation(aimDirection);

		yield return _mutato.StartCoroutine(_mutato.transform.RotateTo(targetRotation, 0.5f, EaseType.QuadOut));
		yield return new WaitForSeconds(0.25f);
		yield return _mutato.StartCoroutine(_mutato.animationManager.PlayJumpToNest(_mutato.mutatoPanelData.nestIndex));
		
		// Marks the creature as returned before Throwable is re-enabled and the behaviours are
		// stopped.
		_mutato.mutatoPanelData.onMutatoReturnedCallback(_mutato, false);
		_mutato.GetComponent<Throwable>().Enable();
		
		_mutato.behaviourManager.StopBehaviours();
		_mutato.animationManager.PlayPanelIdle();
		_jumpCoroutine = null;
	}
}
