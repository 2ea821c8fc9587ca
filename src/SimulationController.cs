using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/*
 * Class defines the singleton for the classes responsible for user
 * interaction with the simulation.
 * E.g. to stop, to start, to scale the simulation.
 */
public class SimulationController : Singleton<SimulationController>
{
    public bool startSimulationOnLoad = true;
    public enum SimulationState { none, running, paused }

    public SimulationState simulationState;

    public static event Action OnSimulationAwake;
    public static event Action OnSimulationStarted;
    public static event Action OnSimulationPaused;
    public static event Action OnSimulationResume;
    public static event Action<SimulationState> OnSimulationStateChanged;

    /// <summary>
    /// Subscribes before the awake event and the start, so a pandemic-ended event raised during
    /// start-up still pauses.
    /// </summary>
    void Start()
    {
        DataMonitoring.OnPandemicEnded += DataMonitoring_OnPandemicEnded;

        OnSimulationAwake?.Invoke();
        if (startSimulationOnLoad)
        {
            StartSimulation();
        }
    }

    /// <summary>
    /// Pandemic is ended when there are no infected anymore, stop the simulation.
    /// </summary>
    private void DataMonitoring_OnPandemicEnded()
    {
        PauseSimulation();
    }

    /// <summary>
    /// Listeners are told about the start before the state changes, so they still see the previous
    /// state while handling it.
    /// </summary>
    public void StartSimulation()
    {
        OnSimulationStarted?.Invoke();
        simulationState = SimulationState.running;
        OnSimulationStateChanged?.Invoke(simulationState);

    }
    public void ResumeSimulation()
    {
        OnSimulationResume?.Invoke();
        simulationState = SimulationState.running;
        OnSimulationStateChanged?.Invoke(simulationState);
    }

    /// <summary>
    /// Also runs when the pandemic ends. simulationState becomes paused even if the simulation was
    /// already paused.
    /// </summary>
    public void PauseSimulation()
    {
        OnSimulationPaused?.Invoke();
        simulationState = SimulationState.paused;
        OnSimulationStateChanged?.Invoke(simulationState);
    }

    /// <summary>
    /// Loads build index 0. Singletons marked DontDestroyOnLoad survive the reload.
    /// </summary>
    public void ReloadScene()
    {
        SceneManager.LoadScene(0);
    }
}
