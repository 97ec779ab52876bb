/*
 * Animator state behaviour that, on leaving a state named SkillR or DanceOut, sends the matching
 * message to the animator's GameObject.
 */
using UnityEngine;

public class YasuoAnimState : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("SkillR"))
        {
            animator.SendMessage("SkillR_Finish");
        }
        if (stateInfo.IsName("DanceOut"))
        {
            animator.SendMessage("DanceOutAnimExit");
        }
    }

}
