/*
 * Movement behaviour that drives a Mutato's NavMeshAgent. Play starts an altitude coroutine and
 * either enables the agent or first rights a tilted body; Update switches the moving animation by
 * agent speed, and Stop undoes all of this. The coroutines run on the Mutato, so Stop cancels them
 * there and turns the throwable back on if uprighting was cut short. Flying Mutatos aim for an
 * agent offset of 1.5, others for 0.
 */
using System.Collections;
using UnityEngine;

public class MovementBehaviourBase : BehaviourBase
{
    protected NavMeshAgent  _agent;
    protected bool          _isUprighting;
    protected Coroutine     _uprightingCoroutine;

    /// <summary>
    /// Approached by at most _maxAltitudeAdjustment per frame: rising from 0 to 1.5 at 0.01 per
    /// frame takes 150 frames.
    /// </summary>
    protected float         _targetAltitude;
    protected float         _maxAltitudeAdjustment;
    protected Coroutine     _altitudeCoroutine;

    
    public MovementBehaviourBase (Mutato mutato) : base (mutato)
    {
        _agent = mutato.GetComponent<NavMeshAgent>();
        // The offset starts at zero, so a flying Mutato rises gradually from the ground.
        _agent.baseOffset = 0f;
        _maxAltitudeAdjustment = 0.01f;
        _targetAltitude = mutato.data.isFlying ? 1.5f : 0f;
    }

    public override void Destroy ()
    {
        base.Destroy();

        _agent = null;
    }

    public override void Play ()
    {
        base.Play();

        _altitudeCoroutine = _mutato.StartCoroutine(HandleAltitude());

        if (NeedsUprighting())
        {
            // This guard stops a second uprighting from starting while one is running.
            if (!_isUprighting)
            {
                _uprightingCoroutine = _mutato.StartCoroutine(HandleUprighting());
            }
        }
        else 
        {
            _mutato.animationManager.PlayMoving();
            _agent.enabled = true;
        }
    }



    public override void Update ()
    {
        base.Update();

        // While the agent is off, for example during uprighting, the animation is left alone.
        if (!_agent.enabled) return;

        // A squared speed of 0.05 is a speed of about 0.22 units per second.
        if (_agent.velocity.sqrMagnitude >= 0.05f)
        {
            _mutato.animationManager.PlayMoving();
        }
        else 
        {
            _mutato.animationManager.StopMoving();
        }
    }

    public override void Stop ()
    {
        base.Stop();

        _mutato.animationManager.StopMoving();
        _agent.enabled = false;

        if (_altitudeCoroutine != null)
        {
            _mutato.StopCoroutine(_altitudeCoroutine);
            _altitudeCoroutine = null;
        }

        // Uprighting stopped part-way leaves the throwable disabled, so it is re-enabled here.
        if (_uprightingCoroutine != null)
        {
            _mutato.StopCoroutine(_uprightingCoroutine);
            _uprightingCoroutine = null;

            _mutato.GetComponent<Throwable>().Enable();
            _isUprighting = false;
        }
    }

    #region Helpers
    protected IEnumerator HandleUprighting ()
    {
        _isUprighting = true;
        _mutato.GetComponent<Throwable>().Disable();
        _mutato.animationManager.PlayUprighting();

        // Calculate target position / rotation
        Quaternion targetRotation = (Quaternion.FromToRotation(_mutato.transform.up, Vector3.up) * _mutato.transform.rotation);
        Vector3    targetPosition = _mutato.transform.localPosition;

        RaycastHit hit;
        // The distance hit by a ray cast downward, up to 4 units, is subtracted from the local y;
        // with nothing hit, local y is set to 0.
        if (Physics.Raycast(_mutato.transform.position, Vector3.down, out hit, 4f))
        {
            targetPosition.y -= hit.distance;
        }
        else
        {
            targetPosition.y = 0f;
        }

        _mutato.StartCoroutine(Auto.MoveTo(_mutato.transform, targetPosition, 0.5f, EaseType.QuadOut));
        // Only the rotation is awaited; both moves last 0.5 s.
        yield return _mutato.StartCoroutine(Auto.RotateTo(_mutato.transform, targetRotation, 0.5f, EaseType.QuadOut));

        _mutato.GetComponent<Throwable>().Enable();
        _isUprighting = false;

        _mutato.animationManager.PlayMoving();
        _agent.enabled = true;
        _uprightingCoroutine = null;
    }

    protected IEnumerator HandleAltitude ()
    {
        while (true)
        {
            // The loop runs until Stop cancels it, but it adjusts the offset only while playing,
            // on a NavMesh and not uprighting.
            if (isPlaying && _agent.enabled && _agent.isOnNavMesh && !_isUprighting)
            {
                float difference = (_targetAltitude - _agent.baseOffset);

                // For example, with a target of 1.5 and an offset of 1.495, the 0.005 difference
                // is applied whole; with an offset of 0.2, the step is clamped to +0.01.
                _agent.baseOffset += Mathf.Clamp(difference, -_maxAltitudeAdjustment, _maxAltitudeAdjustment);
            }

            yield return null;
        }
    }

    protected bool NeedsUprighting()
    {
        // Unity's approximate Vector3 comparison treats tiny tilts as upright.
        return (_mutato.transform.up != Vector3.up);
    }
    #endregion
}
