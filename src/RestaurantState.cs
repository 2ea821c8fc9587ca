/*
 * On entry, binds this state to the Animator's agent and its restaurant, then lets the base class
 * walk it there.
 */
using UnityEngine;

public class RestaurantState : AgentBaseState
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        agentGO = animator.gameObject;
        agent = agentGO.GetComponent<Agent>();
        houseBase = agent.house_Restaurant;

        base.OnStateEnter(animator, stateInfo, layerIndex);
    }
}
