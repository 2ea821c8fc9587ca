/*
 * Switches the view between a line chart and a pie chart, one visible at a time, starting with the
 * line chart.
 */
using UnityEngine;

public class ChartSwitchButton : MonoBehaviour
{
    public GameObject pieChartGO;
    public GameObject lineChartGO;


    void Start()
    {
        lineChartGO.SetActive(true);
        // Activating the pie chart once before hiding it lets its Awake and OnEnable run at
        // startup.
        pieChartGO.SetActive(true);
        pieChartGO.SetActive(false);
    }

    public void ToggleCharts()
    {
        if (pieChartGO.activeSelf)
        {
            pieChartGO.SetActive(false);
            lineChartGO.SetActive(true);
        }
        else
        {
            lineChartGO.SetActive(false);
            pieChartGO.SetActive(true);
        }
    }
}
