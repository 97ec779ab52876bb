/*
 * Forwards animator state transitions to the animated GameObject as SendMessage calls, so the
 * methods that handle attack phases and stagger recovery need no direct link to the Animator.
 */
using UnityEngine;

public class ArashiAnimState : StateMachineBehaviour 
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Any state tagged Combo announces its start, so each hit of the combo can re-aim and play
        // its voice line.
        if (stateInfo.IsTag("Combo"))
        {
            animator.SendMessage("ComboAttackAnimEnter");
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("DashAttack"))
        {
            animator.SendMessage("DashAttackFinish");
        }

        // Only leaving the third light attack ends the combo.
        if (stateInfo.IsName("LightAttk3"))
        {
            animator.SendMessage("ComboAttackFinish");
        }

        // Leaving a RecoverStiff-tagged state is what clears the stagger set by a hit.
        if (stateInfo.IsTag("RecoverStiff"))
        {
            animator.SendMessage("RecoverStiff");
        }
    }
}
