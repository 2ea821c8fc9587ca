/*
 * Opens and closes the in-game menu, pausing the simulation while it is shown and resuming on
 * close only if it was running when the menu opened. It also quits, toggles fullscreen and opens
 * the new-simulation parameter panel.
 */
using UnityEngine;

public class SettingsMenu : MonoBehaviour
{
    public GameObject menuGO;
    public GameObject parameterSettingsGO;
    /// <summary>
    /// Captured before pausing in OpenSettingsMenu and read by CloseSettingsMenu; closing without a
    /// prior open sees the default value none.
    /// </summary>
    SimulationController.SimulationState lastSimulationState;

    public void OpenSettingsMenu()
    {
        lastSimulationState = Singleton<SimulationController>.Instance().simulationState;
        Singleton<SimulationController>.Instance().PauseSimulation();
        menuGO.SetActive(true);
    }

    public void CloseSettingsMenu()
    {
        if (lastSimulationState == SimulationController.SimulationState.running)
        {
            Singleton<SimulationController>.Instance().ResumeSimulation();
        }

        menuGO.SetActive(false);
    }

    public void QuitApplication()
    {
        Application.Quit();
    }

    public void ResumeToSimulation()
    {
        CloseSettingsMenu();
    }

    public void ToggleFullscreen()
    {
        Screen.fullScreen = !Screen.fullScreen;
    }

    public void NewSimulation()
    {
        CloseSettingsMenu();
        // CloseSettingsMenu may have resumed the simulation, so it is paused again before the
        // parameter panel appears.
        Singleton<SimulationController>.Instance().PauseSimulation();
        parameterSettingsGO.SetActive(true);
    }
}
