/*
 * Relays Unity's Update, FixedUpdate and LateUpdate to three static events, but only while the
 * last state reported by SimulationController is running, so subscribers pause along with the
 * simulation. The state is cached from OnSimulationStateChanged, which is subscribed in Start.
 */
using UnityEngine;


public class SimulationUpdateLoop : Singleton<SimulationUpdateLoop>
{
    public static event System.Action SimulationUpdateCalled;
    public static event System.Action SimulationFixedUpdateCalled;
    public static event System.Action SimulationLateUpdateCalled;

    /// <summary>
    /// Holds the enum's default value until the first state-change event arrives, and the loop
    /// raises nothing until then.
    /// </summary>
    SimulationController.SimulationState activeSimulationState;
    // Start is called before the first frame update
    void Start()
    {
        SimulationController.OnSimulationStateChanged += SimulationController_OnSimulationStateChanged;
    }

    private void SimulationController_OnSimulationStateChanged(SimulationController.SimulationState newState)
    {
        activeSimulationState = newState;
    }

    // Update is called once per frame
    void Update()
    {
        if (activeSimulationState != SimulationController.SimulationState.running) return;
        SimulationUpdateCalled?.Invoke();
    }

    private void FixedUpdate()
    {
        if (activeSimulationState != SimulationController.SimulationState.running) return;
        SimulationFixedUpdateCalled?.Invoke();
    }

    private void LateUpdate()
    {
        if (activeSimulationState != SimulationController.SimulationState.running) return;
        SimulationLateUpdateCalled?.Invoke();
    }
}
