/*
 * Animator state behaviour that walks an agent to a building and places it inside. Entering the
 * state sets the navigation goal to the building's entrance, and each update checks for arrival.
 * Leaving the state puts the agent back at the entrance of whatever building it is inside.
 * Subclasses fill agentGO, agent and houseBase before calling the base entry.
 */
using UnityEngine;
using UnityEngine.AI;

public class AgentBaseState : StateMachineBehaviour
{
    public float arivingDistance = 0.5f;
    public GameObject agentGO;
    public Agent agent;
    public House_Base houseBase;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        agent.navMeshAgent.SetDestination(houseBase.waypoint_Entrance.position);
        agent.active_HouseState = houseBase;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Vector3.Distance(agentGO.transform.position, houseBase.waypoint_Entrance.position) < arivingDistance)
        {
           if(!agent.isInsideHouse)
                EnterHouse();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        LeaveHouse();
    }

    private void EnterHouse()
    {
        agent.navMeshAgent.enabled = false;
        // Keeps the agent's own height and takes only x and z from the center waypoint, so
        // entering never moves it vertically.
        Vector3 target = new Vector3(houseBase.waypoint_Center.position.x, agentGO.transform.position.y, houseBase.waypoint_Center.position.z);
        agentGO.transform.position = target;
        agent.isInsideHouse = true;
        agent.active_HouseInside = houseBase;
    }

    private void LeaveHouse()
    {
        if(agent.isInsideHouse)
        {
            // Uses the building the agent is actually inside, which can differ from this state's
            // houseBase.
            agent.navMeshAgent.Warp(agent.active_HouseInside.waypoint_Entrance.position);
            agent.isInsideHouse = false;
            agent.active_HouseInside = null;
        }
        agent.navMeshAgent.enabled = true;
    }
}
