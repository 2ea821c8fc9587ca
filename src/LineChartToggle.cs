/*
 * Shows or hides one series of the simulation line chart, chosen by index, to match a UI toggle.
 * Each simulation start puts the toggle and its series back to defaultState.
 */
using UnityEngine;
using UnityEngine.UI;
using XCharts.Examples;

public class LineChartToggle : MonoBehaviour
{
    public bool defaultState = true;
    public int index;
    private Toggle toggle;

    public SimulationLineChart lineChart;

    private void Awake()
    {
        // Fetched in Awake so the listener can be attached in Start; the Toggle must sit on this
        // same object.
        toggle = GetComponent<Toggle>();
    }

    void Start()
    {
        SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;

        // This also fires when SetToggleToDefaultState changes isOn, and then reapplies the same
        // state.
        toggle.onValueChanged.AddListener(delegate {
            ToggleAction();
        });
    }

    private void SimulationController_OnSimulationStarted()
    {
        SetToggleToDefaultState();
    }

    /// <summary>
    /// Setting isOn raises no event when the value is unchanged, so the series is also set directly
    /// here.
    /// </summary>
    private void SetToggleToDefaultState()
    {
        if(defaultState == true)
        {
            toggle.isOn = true;
            lineChart.EnableSeriesByIndex(index);
        }
        else
        {
            toggle.isOn = false;
            lineChart.DisableSeriesByIndex(index);
        }
    }

    private void ToggleAction()
    {
        if (toggle.isOn)
        {
            lineChart.EnableSeriesByIndex(index);
        }
        else
        {
            lineChart.DisableSeriesByIndex(index);
        }
    }

    private void OnDestroy()
    {
        SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
    }
}
