/*
 * Keeps a ToggleButton in step with the simulation. The button is in its start state at creation
 * and on pause, and in its toggled state on start and on resume. Everything is driven by
 * SimulationController's static events, which are removed in OnDestroy.
 */
using UnityEngine;

public class PlayPauseToggleController : MonoBehaviour
{
    private ToggleButton toggle;

    


    void Awake()
    {
        SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
        SimulationController.OnSimulationResume += SimulationController_OnSimulationResume;
        SimulationController.OnSimulationPaused += SimulationController_OnSimulationPaused;

        // The ToggleButton must be on this GameObject. It is reset right away so the button shows
        // the not-running state before any event arrives.
        toggle = GetComponent<ToggleButton>();
        toggle.SetToStartState();
    }


    private void SimulationController_OnSimulationPaused()
    {
        toggle.SetToStartState();
    }


    private void SimulationController_OnSimulationResume()
    {
        toggle.SetToToggledState();
    }


    private void SimulationController_OnSimulationStarted()
    {
        toggle.SetToToggledState();
    }

    private void OnDestroy()
    {
        SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
        SimulationController.OnSimulationResume -= SimulationController_OnSimulationResume;
        SimulationController.OnSimulationPaused -= SimulationController_OnSimulationPaused;
    }
}
