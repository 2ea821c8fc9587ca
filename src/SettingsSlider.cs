/*
 * Connects a UI slider to one simulation setting. Awake sets the slider to its default and
 * subscribes to the reset and base-parameters events. Start calls UpdateComponents once, so the
 * current value is written to the virus or steering singletons and shown in the label. The
 * time-scale slider applies its value to the game clock only when base parameters are set, while
 * the other kinds write through UpdateComponents.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingsSlider : MonoBehaviour
{
    public enum Parameter
    {
        infProbability,
        infDistance,
        infectedAtStart,
        timeScale
    };

    public float defaultValue;
    public TextMeshProUGUI valueText;
    public IngameCalendar ingameCalendar;

    private Slider slider;
    public Parameter parameter;

    void Awake()
    {
        slider = gameObject.GetComponent<Slider>();
        ResetParametersButton.OnResetAllParameters += ResetParametersButton_OnResetAllParameters;
        BaseSettingsPanel.OnBaseParametersSet += BaseSettingsPanel_OnBaseParametersSet;
        
        // A default below the slider's minimum is skipped, and the slider keeps its current value.
        if(defaultValue >= slider.minValue)
            slider.value = defaultValue;
    }

    private void BaseSettingsPanel_OnBaseParametersSet()
    {
        if (parameter == Parameter.timeScale)
        {
            // The same slider value goes to the calendar, to Unity's Time.timeScale and to the
            // in-game time-scale slider.
            IngameCalendar.durationOfOneIngameHour = slider.value;
            Time.timeScale = slider.value;
            TimeScaleSlider.SetTimeScaleSliderValue(slider.value);
        }
    }

    private void ResetParametersButton_OnResetAllParameters()
    {
        ResetValue();
    }

    private void Start()
    {
        UpdateComponents();
    }

    public void UpdateComponents()
    {
        switch (parameter)
        {
            case Parameter.infProbability:
                Singleton<VirusParameters>.Instance().infectionProbability = slider.value;
                valueText.text = slider.value.ToString("F1") + " %";
                break;

            case Parameter.infDistance:
                // Infection radius is the slider value and separation radius is half of it, both
                // rounded to one decimal: a value of 3 gives 3.0 and 1.5.
                float infectionDistance = (float)Math.Round(slider.value, 1);
                float socialDistance = (float)Math.Round(slider.value / 2, 1);
                Singleton<VirusParameters>.Instance().infectionRadius = infectionDistance;
                Singleton<SteeringConfig>.Instance().separationRadius = socialDistance;

                valueText.text = slider.value.ToString("F1") + " x";
                break;

            case Parameter.infectedAtStart:
                Singleton<VirusParameters>.Instance().percentageOfInfectedAgentsAtStart = slider.value;
                valueText.text = slider.value.ToString("F1") + " %";
                break;

            case Parameter.timeScale:
                valueText.text = "1s = " + slider.value.ToString("F1") + " simulated hour(s)";
                TimeScaleSlider.SetTimeScaleSliderValue(slider.value);
                break;
        }
    }

    public void ResetValue()
    {
        // This only moves the slider; the singletons change when UpdateComponents runs again.
        slider.value = defaultValue;
    }

    /// <summary>
    /// Ignored unless this is the time-scale slider. It updates the label directly because it does
    /// not call UpdateComponents.
    /// </summary>
    public void SetBaseSettingsTimeScaleSlider(float value)
    {
        if (parameter == Parameter.timeScale)
        {
            slider.value = value;
            valueText.text = "1s = " + value.ToString("F1") + " simulated hour(s)";
        }
    }

    private void OnDestroy()
    {
        ResetParametersButton.OnResetAllParameters -= ResetParametersButton_OnResetAllParameters;
        BaseSettingsPanel.OnBaseParametersSet -= BaseSettingsPanel_OnBaseParametersSet;
    }
}
