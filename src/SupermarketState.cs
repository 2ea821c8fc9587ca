/*
 * On entry, binds this state to the Animator's agent and its supermarket, then lets the base class
 * walk it there.
 */
using UnityEngine;
using UnityEngine.AI;

public class SupermarketState : AgentBaseState
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        agentGO = animator.gameObject;
        agent = agentGO.GetComponent<Agent>();
        houseBase = agent.house_Supermarket;

        base.OnStateEnter(animator, stateInfo, layerIndex);
    }
}
