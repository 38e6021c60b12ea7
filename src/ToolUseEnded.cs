using UnityEngine;

public class ToolUseEnded : StateMachineBehaviour
{
    /// <summary>
    /// OnEnter picks whether the flag is written when the state begins or when it ends; only one of
    /// the two ever fires.
    /// </summary>
    public bool OnEnter = true;
    public bool performingWholeBodyGesture = true;
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnEnter)
        {
            Player.instance.performingWholeBodyGesture = performingWholeBodyGesture;
        }
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!OnEnter)
        {
            Player.instance.performingWholeBodyGesture = performingWholeBodyGesture;
        }
    }
}
