/*
 * Wandering movement: whenever the agent has no path, it heads for a random NavMesh point near the
 * Mutato, and it re-picks after 2 seconds even if that point was not reached. Flying Mutatos also
 * get a new random altitude with each point.
 */
using System.Collections;
using UnityEngine;

public class RandomMovementBehaviour : MovementBehaviourBase
{
    protected Coroutine _timeoutCoroutine;

    public RandomMovementBehaviour(Mutato mutato) : base (mutato)
    {
        _agent.speed            = 0.5f;
        _agent.angularSpeed     = 1200f;
        _agent.acceleration     = 15f;
        _agent.stoppingDistance = 0.5f;
    }

    public override void Play ()
    {
        base.Play();
    }

    public override void Update ()
    {
        base.Update();

        // hasPath is false before any destination and after arriving, which is when a new point is
        // chosen.
        if (isPlaying && !_isUprighting && _agent.enabled && _agent.isOnNavMesh && !_agent.hasPath)
        {
            ChooseWaypoint();
        }
    }

    public override void Stop ()
    {
        base.Stop();

        if (_timeoutCoroutine != null)
        {
            _mutato.StopCoroutine(_timeoutCoroutine);
            _timeoutCoroutine = null;
        }
    }


    protected virtual void ChooseWaypoint ()
    {
        float maxDistance = 2f;

        // Get random point in range, offset from current position
        Vector3 randomPoint = Random.insideUnitSphere * maxDistance;
        randomPoint += _mutato.transform.position;

        // Find nearest position on NavMesh
        NavMeshHit hit;
        // The random point can lie above or below the Mutato; SamplePosition snaps it to the
        // nearest NavMesh position within 2 units.
        NavMesh.SamplePosition(randomPoint, out hit, maxDistance, 1);

        // Update flying altitude
        if (_mutato.data.isFlying)
        {
            _targetAltitude = Random.Range(0.25f, 1.5f);
        }

        // Set destination
        _agent.SetDestination(hit.position);

        // Start timer
        if (_timeoutCoroutine != null)
        {
            // The old timer is cancelled, so only one timeout is pending at a time.
            _mutato.StopCoroutine(_timeoutCoroutine);
        }
        _timeoutCoroutine = _mutato.StartCoroutine(HandleWaypointTimeout());
    }

    private IEnumerator HandleWaypointTimeout ()
    {
        yield return new WaitForSeconds(2f);

        // The field is cleared before re-picking, and ChooseWaypoint then stores the new timer.
        _timeoutCoroutine = null;

        if (_agent.enabled && _agent.isOnNavMesh)
        {
            ChooseWaypoint();
        }
    }
}
