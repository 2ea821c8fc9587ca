/*
 * Lets the user pick an agent by clicking. A ray from the main camera finds a hit tagged as an
 * agent target, moves the arrow indicator to that agent, parents both the close-up and overhead
 * cameras to it and opens the info panel. ToggleActiveAgentCamera keeps exactly one of the two
 * cameras active.
 */
using UnityEngine;

public class CameraAgent : MonoBehaviour
{
    public AgentInfoPanel agentInfoPanel;
    public Camera cameraPOV;
    public Camera cameraBirdsEye;
    public Vector3 offsetPOV;
    public Vector3 offsetBirdsEye;

    private Agent activeAgent;
    private Camera activeCamera;

    void Start()
    {
        activeCamera = cameraPOV;
        cameraPOV.gameObject.SetActive(true);
        cameraBirdsEye.gameObject.SetActive(false);
    }

    void Update()
    {
        UpdateRaycast();
    }

    private void UpdateRaycast()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // RaycastAll returns every collider within 100 units, so an agent behind another
            // collider is still found. The hits are not sorted by distance, so with two agents on
            // the ray either may be taken.
            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 100.0f);

            if (hits.Length > 0)
            {
                foreach (RaycastHit hit in hits)
                {
                    // Only colliders tagged AgentRayCast count. The Agent is looked up through the
                    // parents because the tagged collider can sit on a child object.
                    if (hit.collider.gameObject.tag == "AgentRayCast")
                    {
                        // The previous selection's arrow is turned off first, so one arrow shows
                        // at a time.
                        if (activeAgent)
                        {
                            activeAgent.arrowIndicator.DisableIndicator();
                        }

                        activeAgent = hit.collider.gameObject.GetComponentInParent<Agent>();
                        activeAgent.arrowIndicator.EnableIndicator();
                       
                        //Set Camera up on agent:
                        UpdateCameraPositions();

                        agentInfoPanel.EnableAgentInfoPanel(activeAgent);

                        // Stops at the first matching hit.
                        break;
                    }
                }
            }
        }
    }

    public void ToggleActiveAgentCamera()
    {
        if (activeCamera == cameraPOV)
        {
            cameraBirdsEye.gameObject.SetActive(true);
            cameraPOV.gameObject.SetActive(false);
            activeCamera = cameraBirdsEye;
        }
        else
        {
            cameraPOV.gameObject.SetActive(true);
            cameraBirdsEye.gameObject.SetActive(false);
            activeCamera = cameraPOV;
        }
    }

    private void UpdateCameraPositions()
    {
        // Parenting makes both cameras follow the agent. Each is placed at the agent's position
        // plus its offset in world axes, and only the close-up camera is turned to face the agent.
        // For example, offsetPOV (0, 2, -3) puts it 2 units up and 3 back along world z.
        cameraPOV.transform.parent = activeAgent.transform;
        cameraPOV.transform.position = activeAgent.transform.position;
        cameraPOV.transform.position += offsetPOV;
        cameraPOV.transform.LookAt(activeAgent.transform);

        cameraBirdsEye.transform.parent = activeAgent.transform;
        cameraBirdsEye.transform.position = activeAgent.transform.position;
        cameraBirdsEye.transform.position += offsetBirdsEye;
    }

    public void DisableAllIndicators()
    {
        // Switches off the arrow of every spawned agent, not just the selected one; activeAgent
        // stays set.
        foreach (Agent agent in AgentSpawner.spawnedAgents)
        {
            agent.arrowIndicator.DisableIndicator();
        }
    }
}
