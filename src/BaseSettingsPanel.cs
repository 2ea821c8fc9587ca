/*
 * Drives a tabbed settings screen in which each entry pairs a toggle button with its content
 * object, and only one content object is shown at a time. Enabling the panel resets it to the
 * default tab. StartSimulation activates every content object, raises OnBaseParametersSet and
 * starts the simulation. It then shows only the default content and hides the pre-settings object.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BaseSettingsPanel : MonoBehaviour
{
    public GameObject preSettingsGO;
    public ToggleButton defaultToggle;

    public List<PanelToggle> panelToggles;
    [Serializable]
    public struct PanelToggle
    {
        public ToggleButton toggle;
        public GameObject contentGO;
    }

    public static event Action OnBaseParametersSet;

    private void Start()
    {
        EnableDefaultPanelToggle();
    }
    private void OnEnable()
    {
        EnableDefaultPanelToggle();
    }

    private void EnableDefaultPanelToggle()
    {
        foreach (PanelToggle panelToggle in panelToggles)
        {
            if (panelToggle.toggle == defaultToggle)
            {
                panelToggle.toggle.SetToToggledState();
                panelToggle.contentGO.SetActive(true);
            }
            else
            {
                panelToggle.toggle.SetToStartState();
                panelToggle.contentGO.SetActive(false);
            }

        }
    }


    public void StartSimulation()
    {
        // Every content object is active while the event is raised and the simulation starts,
        // including tabs the user never opened.
        EnableAllPanels();
        OnBaseParametersSet?.Invoke();
        Singleton<SimulationController>.Instance().StartSimulation();
        // Restores content visibility only; the toggle buttons keep the states they had.
        DisableAllPanelsExceptDefault();

        preSettingsGO.SetActive(false);
    }

    private void EnableAllPanels()
    {
        foreach (PanelToggle panelToggle in panelToggles)
        {
            panelToggle.contentGO.SetActive(true);
        }
    }

    private void DisableAllPanelsExceptDefault()
    {
        foreach (PanelToggle panelToggle in panelToggles)
        {
            if (panelToggle.toggle == defaultToggle)
            {
                panelToggle.contentGO.SetActive(true);
            }
            else
            {
                panelToggle.contentGO.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Called with the chosen toggle; passing a toggle that is not in the list turns every tab off.
    /// </summary>
    public void DisableAllTogglesExceptGiven(ToggleButton newActiveToggle)
    {
        foreach (PanelToggle panelToggle in panelToggles)
        {
            if (panelToggle.toggle != newActiveToggle)
            {
                panelToggle.toggle.SetToStartState();
                panelToggle.contentGO.SetActive(false);
            }
            else
            {
                panelToggle.toggle.SetToToggledState();
                panelToggle.contentGO.SetActive(true);
            }
        }
    }
}
