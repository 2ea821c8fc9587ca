/*
 * Repeats a simulation without user input. Each time the pandemic ends, it waits for the end
 * window and the chart, stores the run's chart in a data set and presses restart. When the run
 * count passes numberOfTestRuns, it writes the data set to file and may play a clip. Setting base
 * parameters resets the counter, clears the data set and stops the clip.
 */
using System.Collections;
using UnityEngine;
using XCharts.Examples;
using TMPro;

public class AutomatedSimulations : MonoBehaviour
{
    public bool useEndClip;

    public static bool useAutomatedSimulations;
    public static int numberOfTestRuns;
    /// <summary>
    /// One-based number of the current run; it is reset to 1 when base parameters are set.
    /// </summary>
    private int currentNumberOfTestRun;
    /// <summary>
    /// Set once the data set has been written, so later pandemic ends only clear the label until
    /// base parameters are set again.
    /// </summary>
    private bool testRunComplete;

    public EndWindow endWindow;
    public SimulationLineChart lineChart;
    public TextMeshProUGUI runText;

    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();

        SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
        DataMonitoring.OnPandemicEnded += DataMonitoring_OnPandemicEnded;
        BaseSettingsPanel.OnBaseParametersSet += BaseSettingsPanel_OnBaseParametersSet;
    }

    private void SimulationController_OnSimulationStarted()
    {
        if (useAutomatedSimulations)
        {
            runText.gameObject.SetActive(true);
            runText.text = "Automatic Run: " + currentNumberOfTestRun + "/" + numberOfTestRuns;
        }
        else
        {
            runText.gameObject.SetActive(false);
        }
    }
    private void BaseSettingsPanel_OnBaseParametersSet()
    {
        lineChart.ClearDataSet();
        currentNumberOfTestRun = 1;
        testRunComplete = false;
        audioSource.Stop();
    }
    void DataMonitoring_OnPandemicEnded()
    {
        // Manual sessions and finished batches only blank the run label.
        if (!useAutomatedSimulations || testRunComplete)
        {
            runText.text = "";
            return;
        }

        if (currentNumberOfTestRun <= numberOfTestRuns)
        {
            StartCoroutine(Restart());
        }
        else
        {
            // The gathered runs are written once; testRunComplete then keeps further end events
            // from writing again.
            lineChart.WriteDataSetToFile();

            testRunComplete = true;

            if (useEndClip)
            {
                audioSource.Play();
            }
        }
    }

    private IEnumerator Restart()
    {
        // EndWindow opens its window from the same event, and the order of handlers is not fixed,
        // so this waits until that window is showing and the chart reports endChartDataSet. Only
        // then is the finished chart stored.
        yield return new WaitUntil(() => endWindow.endWindowGO.activeSelf==true && lineChart.endChartDataSet==true);

        lineChart.AddCurentChartToDataSet();

        // The count goes up before the restart, so the new run's label shows its own number.
        currentNumberOfTestRun++;
        endWindow.RestartEndWindowButton();
    }

    private void OnDestroy()
    {
        SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
        DataMonitoring.OnPandemicEnded -= DataMonitoring_OnPandemicEnded;
        BaseSettingsPanel.OnBaseParametersSet -= BaseSettingsPanel_OnBaseParametersSet;
    }
}
