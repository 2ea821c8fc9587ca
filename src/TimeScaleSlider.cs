using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Manages the Time Scale Slider that can be used to choose the simulation speed
public class TimeScaleSlider : MonoBehaviour
{
    /// <summary>
    /// These are static so SetTimeScaleSliderValue works without an instance. They refer to the
    /// components found by the last instance to run Awake.
    /// </summary>
    public static TextMeshProUGUI text;
    public static Slider slider;
    public IngameCalendar ingameCalendar;
    public SettingsSlider timeScaleSliderBaseSettings;

    void Awake() {
        slider = GetComponentInChildren<Slider>();
        text = GetComponentInChildren<TextMeshProUGUI>();
        SimulationController.OnSimulationResume += MakeSliderInteractable;
        SimulationController.OnSimulationStarted += MakeSliderInteractable;
        SimulationController.OnSimulationPaused += MakeSliderNotInteractable;
    }

    private void MakeSliderInteractable() {
        slider.interactable = true;
    }

    private void MakeSliderNotInteractable() {
        slider.interactable = false;
    }

    /**
     * Is called every time the value of the slider is changed and changes the SimulationController's
     * settigns in regard to the simulation speed. This is reached by changing the unusually named durationOfOneIngameHour
     * attribute and Time.timeScale, which is a modifier for the duration of Time.deltaTime and Time.fixedDeltatime.
     */
    public void UpdateTimeScale() {
        text.text = "1s = " + slider.value.ToString("F1") + " simulated hours";
        // The value is stored as a base setting even while paused or not started. It is applied to
        // the simulation only while it runs.
        timeScaleSliderBaseSettings.SetBaseSettingsTimeScaleSlider(slider.value);
        if (Singleton<SimulationController>.Instance().simulationState == SimulationController.SimulationState.paused || Singleton<SimulationController>.Instance().simulationState == SimulationController.SimulationState.none) { return; }

        // Both the hour duration and timeScale take the same slider value, for example 4 for each.
        IngameCalendar.durationOfOneIngameHour = slider.value;
        Time.timeScale = slider.value;
    }

    public static void SetTimeScaleSliderValue(float value) {
        slider.value = value;
        text.text = "1s = " + slider.value.ToString("F1") + " simulated hours";
    }

    private void OnDestroy() {
        SimulationController.OnSimulationResume -= MakeSliderInteractable;
        SimulationController.OnSimulationStarted -= MakeSliderInteractable;
        SimulationController.OnSimulationPaused -= MakeSliderNotInteractable;
    }
}
