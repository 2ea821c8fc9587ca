/*
 * On entry, binds this state to the Animator's agent and its school, then lets the base class walk
 * it there.
 */
using UnityEngine;

public class SchoolState : AgentBaseState
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        agentGO = animator.gameObject;
        agent = agentGO.GetComponent<Agent>();
        houseBase = agent.house_School;

        base.OnStateEnter(animator, stateInfo, layerIndex);
    }
}
