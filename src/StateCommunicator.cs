using UnityEngine;

/// <summary>
/// Passes animator state entry and exit on as messages; a GameObject with no receiver is ignored.
/// </summary>
public class StateCommunicator : StateMachineBehaviour
{
    // Called when a state is entered
    override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SendMessage("OnStateEntered", stateInfo, SendMessageOptions.DontRequireReceiver);
    }

    // Called when a state is exited
    override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SendMessage("OnStateExited", stateInfo, SendMessageOptions.DontRequireReceiver);
    }
}
