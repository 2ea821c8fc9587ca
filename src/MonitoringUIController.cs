/*
 * Copies the simulation's statistics from the static DataMonitoring fields into TextMeshPro
 * labels. It subscribes to three events in Awake and drops them in OnDestroy. On simulation start
 * it writes fixed placeholders into the vaccine-dose and lockdown labels when those features are
 * off. On each simulation update it refreshes all counts, but rewrites the dose and lockdown
 * labels only while their features are active, so the placeholders stay. When the pandemic ends it
 * refreshes the reproduction numbers and the contact average one more time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MonitoringUIController : MonoBehaviour
{
    [Header("Basic Data")]
    public TextMeshProUGUI totalNrAgentsText;
    public TextMeshProUGUI nrSusceptibleText;
    public TextMeshProUGUI nrInfectedText;
    public TextMeshProUGUI nrImmuneText;
    public TextMeshProUGUI nrSevereCasesText;
    public TextMeshProUGUI nrDeathsText;

    [Header("Prevention Data")]
    public TextMeshProUGUI nrQuarantinedText;
    public TextMeshProUGUI nrHospitalizedText;
    public TextMeshProUGUI nrVaccinatedText;

    [Header("Reproduction Data")]
    public TextMeshProUGUI basicReproductionNrText;
    public TextMeshProUGUI effectiveReproductionNrText;
    public TextMeshProUGUI averageContactsText;

    [Header("More Data")]
    public TextMeshProUGUI vaccineDoses;
    public TextMeshProUGUI prevalence;
    public TextMeshProUGUI lockdownStage;

    private VaccineParameters vaccineParametersInstance;
    private Lockdowns lockdownsInstance;


    /// <summary>
    /// The handlers read the singletons cached in Start, so the start and update events have to
    /// arrive after Start has run.
    /// </summary>
    private void Awake()
    {
        SimulationUpdateLoop.SimulationUpdateCalled += SimulationUpdateLoop_SimulationUpdateCalled;
        SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
        DataMonitoring.OnPandemicEnded += DataMonitoring_OnPandemicEnded;
    }


    private void Start()
    {
        // Cached once; both the start handler and UpdateMonitoringUI read their flags on every
        // call.
        vaccineParametersInstance = VaccineParameters.Instance();
        lockdownsInstance = Lockdowns.Instance();
    }


    private void SimulationController_OnSimulationStarted()
    {
        // The label shows "-" with vaccination off and "∞" with unlimited doses. With limited
        // doses it is left alone here, and UpdateMonitoringUI fills it with the running count.
        if (!vaccineParametersInstance.useVaccine)
            vaccineDoses.text = "-";
        else
            if (!vaccineParametersInstance.dosesAreLimited)
                vaccineDoses.text = "∞";

        // With lockdowns off this "-" persists, since UpdateMonitoringUI writes the label only
        // when useLockdowns is true.
        if (!lockdownsInstance.useLockdowns)
            lockdownStage.text = "-";
    }


    void SimulationUpdateLoop_SimulationUpdateCalled()
    {
        UpdateMonitoringUI();
    }


    /// <summary>
    /// Runs on every simulation update and overwrites each count label with the current static
    /// value.
    /// </summary>
    void UpdateMonitoringUI()
    {
        // data
        totalNrAgentsText.text = DataMonitoring.totalNrOfAgents.ToString();
        nrSusceptibleText.text = DataMonitoring.totalNrOfSusceptible.ToString();
        nrInfectedText.text = DataMonitoring.totalNrOfInfected.ToString();
        nrImmuneText.text = DataMonitoring.totalNrOfImmune.ToString();
        nrQuarantinedText.text = DataMonitoring.totalNrOfQuarantined.ToString();
        nrHospitalizedText.text = DataMonitoring.totalNrHospitalized.ToString();
        nrVaccinatedText.text = DataMonitoring.totalNrVaccinated.ToString();
        nrSevereCasesText.text = DataMonitoring.totalNrSevereCases.ToString();
        nrDeathsText.text = DataMonitoring.totalNrDeaths.ToString();

        // One decimal plus a percent sign, so 12.345 shows as "12.3 %". The decimal separator
        // follows the current culture.
        prevalence.text = DataMonitoring.currentPrevalence.ToString("F1") + " %";

        // vaccine doses available
        if (vaccineParametersInstance.useVaccine && vaccineParametersInstance.dosesAreLimited)
            vaccineDoses.text = vaccineParametersInstance.vaccineDosesAvailable.ToString();

        // lockdown stage
        if (lockdownsInstance.useLockdowns)
            lockdownStage.text = DataMonitoring.lockdownTypeString;

        // R0
        basicReproductionNrText.text = DataMonitoring.basicReproductionNumber.ToString("F2");
        // Both reproduction numbers use two decimals, so 1.236 shows as "1.24".
        effectiveReproductionNrText.text = DataMonitoring.effectiveReproductionNumber.ToString("F2");

        // average nr of contacts of all people
        averageContactsText.text = DataMonitoring.averageNrOfContactsInOneHour.ToString("F2");
    }


    /// <summary>
    /// Refreshes only the reproduction numbers and the contact average, in the same two-decimal
    /// format. Their values at the moment the pandemic-end event fires stay on screen.
    /// </summary>
    private void DataMonitoring_OnPandemicEnded()
    {
        // R0
        basicReproductionNrText.text = DataMonitoring.basicReproductionNumber.ToString("F2");
        effectiveReproductionNrText.text = DataMonitoring.effectiveReproductionNumber.ToString("F2");

        // average nr of contacts of all people
        averageContactsText.text = DataMonitoring.averageNrOfContactsInOneHour.ToString("F2");
    }

    /// <summary>
    /// Removes all three handlers so the static events no longer hold a reference to this destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        SimulationUpdateLoop.SimulationUpdateCalled -= SimulationUpdateLoop_SimulationUpdateCalled;
        SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
        DataMonitoring.OnPandemicEnded -= DataMonitoring_OnPandemicEnded;
    }
}
