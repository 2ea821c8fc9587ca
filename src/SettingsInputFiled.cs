/*
 * Binds a text input, and optionally a second one, to one simulation parameter chosen in the
 * Inspector. On Awake it fills both fields and their placeholders with the defaults and subscribes
 * to two static events. The reset event puts the defaults back into the fields. The
 * base-parameters event parses the current text and writes it into the matching parameter
 * singleton or static field. Values therefore reach the simulation only when BaseSettingsPanel
 * raises its event, not while the user types, and both handlers are removed in OnDestroy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XCharts.Examples;

[RequireComponent(typeof(TMP_InputField))]
public class SettingsInputFiled : MonoBehaviour
{
    /// <summary>
    /// Selects which target the base-parameters handler writes; the choice is set per instance in
    /// the Inspector.
    /// </summary>
    public enum Parameter
    {
        infProbability,
        infDuration,
        timeDeltaInfecting,
        populationSize,
        minInfected,
        quarantineOverlooked,
        intensiveCareUnits,
        agentLifespan,
        probabilitySevereCase,
        chartUpdateFrames,
        r0Update,
        probabilityAntiVaxxer,
        dosesAtStart,
        startDelayVaxxDoses,
        vaxxDosesIncreasePerHour,
        dosesIncreaseTimeHours,
        nrOfTeachers,
        nrOfCashiers,
        nrOfNurses,
        level1Threshold,
        level2Threshold,
        level3Threshold,
        vaccinationPerTimeFrame,
        timeDeltaVaccinations,
        numberOfAutomaticSimRuns
    };

    /// <summary>
    /// Default shown in the main field at start and on reset; for the pairs that use a second field
    /// it holds the days part.
    /// </summary>
    public float defaultValue;
    /// <summary>
    /// Default for inputFieldSecond, used only when that field is assigned; in the paired cases it
    /// holds the hours part.
    /// </summary>
    public float defaultValueSecond;
    public Parameter parameter;

    private TMP_InputField inputField;
    
    /// <summary>
    /// Optional second field. The infDuration, agentLifespan, startDelayVaxxDoses,
    /// dosesIncreaseTimeHours and timeDeltaVaccinations cases read it without a null check, so it
    /// must be assigned for them.
    /// </summary>
    public TMP_InputField inputFieldSecond;

    void Awake()
    {
        ResetParametersButton.OnResetAllParameters += ResetParametersButton_OnResetAllParameters;
        BaseSettingsPanel.OnBaseParametersSet += BaseSettingsPanel_OnBaseParametersSet;

        // RequireComponent on the class guarantees a TMP_InputField on this GameObject.
        inputField = gameObject.GetComponent<TMP_InputField>();

        inputField.text = defaultValue.ToString();
        // The placeholder also shows the default, so a cleared field still displays the value
        // RestoreDefaultValueIfEmpty would put back.
        inputField.placeholder.gameObject.GetComponent<TextMeshProUGUI>().text = defaultValue.ToString();

        if (inputFieldSecond)
        {
            inputFieldSecond.text = defaultValueSecond.ToString();
            inputFieldSecond.placeholder.gameObject.GetComponent<TextMeshProUGUI>().text = defaultValueSecond.ToString();
        }
    }

    private void ResetParametersButton_OnResetAllParameters()
    {
        ResetValue();
    }

    private void BaseSettingsPanel_OnBaseParametersSet()
    {
        // Each case parses the text at the moment of the event. float.Parse and int.Parse throw on
        // empty or non-numeric text, and int.Parse also rejects decimals such as 2.5. An enum
        // value with no case leaves every target unchanged.
        switch (parameter)
        {
            case Parameter.infDuration:

                // Days and hours are combined into a single hour count, e.g. 3 days and 6 hours
                // gives 78.
                Singleton<VirusParameters>.Instance().infectionDurationHours = GetDurationFromDaysAndHours(float.Parse(inputField.text), float.Parse(inputFieldSecond.text));

                break;
            case Parameter.timeDeltaInfecting:
                Singleton<VirusParameters>.Instance().timeDeltaInfecting = float.Parse(inputField.text);
                break;

            case Parameter.populationSize:
                Singleton<CityParameters>.Instance().populationSize = int.Parse(inputField.text);
                break;

            case Parameter.minInfected:
                Singleton<VirusParameters>.Instance().minNumberOfInfectedAgentsAtStart = int.Parse(inputField.text);
                break;

            case Parameter.infProbability:
                Singleton<VirusParameters>.Instance().infectionProbability = float.Parse(inputField.text);
                break;

            case Parameter.quarantineOverlooked:
                Singleton<QuarantineParameters>.Instance().probabilityOverlooked = float.Parse(inputField.text);
                break;

            case Parameter.intensiveCareUnits:
                Singleton<HospitalParameters>.Instance().nrOfIntensiveCareUnits = int.Parse(inputField.text);
                break;

            case Parameter.agentLifespan:
                // Unlike the duration cases, lifespan keeps days and hours as two separate values
                // instead of summing them.
                Singleton<AgentParameters>.Instance().lifespanDays = int.Parse(inputField.text);
                Singleton<AgentParameters>.Instance().lifespanHours = int.Parse(inputFieldSecond.text);
                break;

            case Parameter.chartUpdateFrames:
                // Writes a static field rather than a singleton instance.
                SimulationLineChart.updateEveryXFrames = int.Parse(inputField.text);
                break;

            case Parameter.r0Update:
                Singleton<VirusParameters>.Instance().reproductionNumberTimeFrameHours = float.Parse(inputField.text);
                break;

            case Parameter.probabilityAntiVaxxer:
                Singleton<VaccineParameters>.Instance().probabilityAntiVaxxer = float.Parse(inputField.text);
                break;

            case Parameter.dosesAtStart:
                Singleton<VaccineParameters>.Instance().limited_vaccineDosesAvailableStart = int.Parse(inputField.text);
                break;

            case Parameter.startDelayVaxxDoses:
                Singleton<VaccineParameters>.Instance().startDelayVaxxDosesHours = GetDurationFromDaysAndHours(float.Parse(inputField.text), float.Parse(inputFieldSecond.text));
                break;

            case Parameter.vaxxDosesIncreasePerHour:
                Singleton<VaccineParameters>.Instance().limited_vaxxDosesIncreasePerHour = int.Parse(inputField.text);
                break;

            case Parameter.dosesIncreaseTimeHours:
                Singleton<VaccineParameters>.Instance().limited_dosesIncreaseTimeHours = GetDurationFromDaysAndHours(float.Parse(inputField.text), float.Parse(inputFieldSecond.text));
                break;

            case Parameter.nrOfTeachers:
                Singleton<Professions>.Instance().nrOfTeachers = int.Parse(inputField.text);
                break;

            case Parameter.nrOfCashiers:
                Singleton<Professions>.Instance().nrOfCashiers = int.Parse(inputField.text);
                break;

            case Parameter.nrOfNurses:
                Singleton<Professions>.Instance().nrOfNurses = int.Parse(inputField.text);
                break;

            case Parameter.level1Threshold:
                Singleton<Lockdowns>.Instance().incidenceThresholdStage1 = float.Parse(inputField.text);
                break;

            case Parameter.level2Threshold:
                Singleton<Lockdowns>.Instance().incidenceThresholdStage2 = float.Parse(inputField.text);
                break;

            case Parameter.level3Threshold:
                Singleton<Lockdowns>.Instance().incidenceThresholdStage3 = float.Parse(inputField.text);
                break;

            case Parameter.vaccinationPerTimeFrame:
                Singleton<VaccineParameters>.Instance().unlimited_vaccinationsPerTimeFrame = int.Parse(inputField.text);
                break;

            case Parameter.timeDeltaVaccinations:
                Singleton<VaccineParameters>.Instance().unlimited_timeDeltaVaccinations = GetDurationFromDaysAndHours(float.Parse(inputField.text), float.Parse(inputFieldSecond.text));
                break;

            case Parameter.numberOfAutomaticSimRuns:
                AutomatedSimulations.numberOfTestRuns = int.Parse(inputField.text);
                break;
        }
    }

    /// <summary>
    /// Converts a days-plus-hours pair to total hours: 2 days and 5 hours gives 2*24+5 = 53.
    /// Fractional input passes through, so 1.5 days and 0 hours gives 36.
    /// </summary>
    float GetDurationFromDaysAndHours(float days, float hours)
    {
        return (days * 24) + hours;
    }

    /// <summary>
    /// Only rewrites the text; parameter targets change the next time the base-parameters event
    /// fires.
    /// </summary>
    public void ResetValue()
    {
        inputField.text = defaultValue.ToString();
        if (inputFieldSecond)
        {
            inputFieldSecond.text = defaultValueSecond.ToString();
        }
    }

    /// <summary>
    /// Refills a field the user emptied, so the later parse in the base-parameters handler sees a
    /// number. Text that is non-empty but not a valid number is left as is.
    /// </summary>
    public void RestoreDefaultValueIfEmpty()
    {
        if (inputField.text == "")
        {
            inputField.text = defaultValue.ToString();
        }

        if (inputFieldSecond && inputFieldSecond.text == "")
        {
            inputFieldSecond.text = defaultValueSecond.ToString();
        }
    }

    /// <summary>
    /// The static events outlive this component, so the handlers are removed here to stop calls on
    /// a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        ResetParametersButton.OnResetAllParameters -= ResetParametersButton_OnResetAllParameters;
        BaseSettingsPanel.OnBaseParametersSet -= BaseSettingsPanel_OnBaseParametersSet;
    }
}
