using UnityEngine;

/*
 * Class defines the behaviour of agents regarding social distancing within the simulation.
 */
public class SocialDistancing : MonoBehaviour
{
    private Agent agent;
    private void Awake()
    {
        agent = GetComponent<Agent>();
    }

    /// <summary>
    /// A random avoidance priority keeps agents from all yielding the same way. With distancing on,
    /// the agent radius grows to the infection radius plus a margin of 0.1.
    /// </summary>
    void OnEnable()
    {
        SocialDistancingParameters.OnSocialDistancingValueChanged += SocialDistancingParameters_OnSocialDistancingValueChanged;

        agent.navMeshAgent.avoidancePriority = Random.Range(0, 100);

        if (SocialDistancingParameters.useSocialDistancing)
        {
            agent.navMeshAgent.radius = Singleton<VirusParameters>.Instance().infectionRadius + 0.1f;
        }
        else
        {
            agent.navMeshAgent.radius = 0.5f;   // default value of NavMeshAgent; view as default for NavMesh 
        }
    }

    void SocialDistancingParameters_OnSocialDistancingValueChanged(bool enabled)
    {
        if (enabled)
        {
            agent.navMeshAgent.radius = Singleton<VirusParameters>.Instance().infectionRadius + 0.1f;
        }
        else
        {
            agent.navMeshAgent.radius = 0.5f;   // default value of NavMeshAgent; view as default for NavMesh 
        }
    }

    /// <summary>
    /// Unsubscribes to stop the static event from calling into disabled or destroyed agents.
    /// </summary>
    void OnDisable()
    {
        SocialDistancingParameters.OnSocialDistancingValueChanged -= SocialDistancingParameters_OnSocialDistancingValueChanged;
    }
}
