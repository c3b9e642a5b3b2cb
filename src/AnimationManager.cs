/*
 * Drives a creature's two animators: a skeleton child animator that loops idle, moving, distressed
 * and flying poses through bool parameters, and a root animator that plays nest jumps. Initialize
 * must run first, because it caches both animators and the data whose isFlying flag the idle and
 * moving poses copy. The root animator stays disabled except while PlayJumpToNest runs. That
 * coroutine sets a trigger, records the state name it waits to leave, and yields until
 * OnStateExited sees that state and clears the name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationManager : MonoBehaviour
{
    private const string JUMP_TO_NEST_LOW = "Jump To Low Nest";
    private const string JUMP_TO_NEST_MID = "Jump To Mid Nest";
    private const string JUMP_TO_NEST_HIGH = "Jump To High Nest";

    private Animator _animator;
    private Animator _skeletonAnimator;
    private MutatoData _mutatoData;
    /// <summary>
    /// The enter and exit names are cleared by the state callbacks below, and PlayJumpToNest waits
    /// while either one is non-empty.
    /// </summary>
    private string _waitingForStateEnter;
    private string _waitingForStateExit;

    public void Initialize(MutatoData mutatoData)
    {
        _animator = GetComponent<Animator>();
        // The root animator is kept off between jumps so it does not act on the transform outside
        // a jump.
        _animator.enabled = false;

        _skeletonAnimator = transform.Find("Skeleton").GetComponent<Animator>();
        _mutatoData = mutatoData;
    }

    public void PlayPanelIdle()
    {
        _skeletonAnimator.SetBool("isMoving", false);
        _skeletonAnimator.SetBool("isDistressed", false);
        _skeletonAnimator.SetBool("isFlying", false);
    }

    public void PlayIdle()
    {
        _skeletonAnimator.SetBool("isMoving", false);
        _skeletonAnimator.SetBool("isDistressed", false);
        _skeletonAnimator.SetBool("isFlying", _mutatoData.isFlying);
    }

    public void PlayDistressed()
    {
        _skeletonAnimator.SetBool("isMoving", false);
        _skeletonAnimator.SetBool("isFlying", false);
        _skeletonAnimator.SetBool("isDistressed", true);
    }

    public void PlayMoving()
    {
        _skeletonAnimator.SetBool("isDistressed", false);
        _skeletonAnimator.SetBool("isMoving", true);
        _skeletonAnimator.SetBool("isFlying", _mutatoData.isFlying);
    }

    public void StopMoving()
    {
        _skeletonAnimator.SetBool("isMoving", false);
        _skeletonAnimator.SetBool("isFlying", _mutatoData.isFlying);
    }

    public void PlayUprighting()
    {
        _skeletonAnimator.SetBool("isMoving", false);
        _skeletonAnimator.SetBool("isDistressed", false);
        _skeletonAnimator.SetBool("isFlying", false);
    }

    /// <summary>
    /// Index 0 picks the low nest, 1 the mid nest, and any other value the high nest, so both 2 and
    /// -1 take the high branch.
    /// </summary>
    public IEnumerator PlayJumpToNest(int nestIndex)
    {
        // The enabled flag is saved so it can be restored afterwards.
        bool lastState = _animator.enabled;
        _animator.enabled = true;

        if (nestIndex == 0)
        {
            _waitingForStateExit = JUMP_TO_NEST_LOW;
            _animator.SetTrigger("JumpToLowNest");
        }
        else if (nestIndex == 1)
        {
            _waitingForStateExit = JUMP_TO_NEST_MID;
            _animator.SetTrigger("JumpToMidNest");
        }
        else
        {
            _waitingForStateExit = JUMP_TO_NEST_HIGH;
            _animator.SetTrigger("JumpToHighNest");
        }

        // Each frame checks again until OnStateExited clears the name recorded above.
        while (_isWaitingForState)
        {
            yield return null;
        }

        _animator.enabled = lastState;
    }

    /// <summary>
    /// This is true while an enter or exit state name is still pending.
    /// </summary>
    private bool _isWaitingForState { get { return !string.IsNullOrEmpty(_waitingForStateEnter) || !string.IsNullOrEmpty(_waitingForStateExit); } }
    
    private void OnStateEntered(AnimatorStateInfo stateInfo)
    {
        if (!string.IsNullOrEmpty(_waitingForStateEnter))
        {
            if (stateInfo.IsName(_waitingForStateEnter))
            {
                _waitingForStateEnter = null;
            }
        }
    }

    private void OnStateExited(AnimatorStateInfo stateInfo)
    {
        if (!string.IsNullOrEmpty(_waitingForStateExit))
        {
            // IsName compares the state name against the exited state, so the wait only ends when
            // the matching jump state is left.
            if (stateInfo.IsName(_waitingForStateExit))
            {
                _waitingForStateExit = null;
            }
        }
    }
}
