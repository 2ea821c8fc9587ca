/*
 * Shows a pie chart of where infections happened, with seven slices in a fixed order. InitLines
 * runs in Awake and on every simulation start and rebuilds the chart with every slice at zero.
 * Each OnNewInfectionLocation event then overwrites all seven slices with DataMonitoring's current
 * totals, by index.
 */
using UnityEngine;
using XCharts;

namespace XCharts.Examples
{
    [DisallowMultipleComponent]
    public class SimulationPieChart : MonoBehaviour
    {

        public DataMonitoring dataMonitoring;
        public IngameCalendar ingameCalendar;

        PieChart chart;

        Serie serieInfectionLocation;

        int frames;
        int drawnChartEntries;

        public static int updateEveryXFrames = 10;

        void Awake()
        {
            SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
            DataMonitoring.OnNewInfectionLocation += DataMonitoring_OnNewInfectionLocation;
            InitLines();
            chart.RefreshChart();
            
        }

        private void DataMonitoring_OnNewInfectionLocation()
        {
            UpdatePieChart();
        }

        private void SimulationController_OnSimulationStarted()
        {
            InitLines();
            chart.RefreshChart();
        }

        void UpdatePieChart()
        {
            // The second argument is the slice index set by InitLines; values are replaced, not
            // added to, so each call shows the totals as they stand.
            chart.UpdateData(0, 0, DataMonitoring.nrLocationHome);
            chart.UpdateData(0, 1, DataMonitoring.nrLocationClub);
            chart.UpdateData(0, 2, DataMonitoring.nrLocationSupermarket);
            chart.UpdateData(0, 3, DataMonitoring.nrLocationStore);
            chart.UpdateData(0, 4, DataMonitoring.nrLocationSchool);
            chart.UpdateData(0, 5, DataMonitoring.nrLocationRestaurant);
            chart.UpdateData(0, 6, DataMonitoring.nrLocationOutside);
            drawnChartEntries++;
        }


        void InitLines()
        {
           

            // Reuses an existing PieChart on this object or adds one, so repeated initialisation
            // keeps a single chart.
            chart = gameObject.GetComponent<PieChart>();
            if (chart == null)
            {
                chart = gameObject.AddComponent<PieChart>();
            }
            chart.RemoveData();

            drawnChartEntries = 0;


            serieInfectionLocation = chart.AddSerie(SerieType.Pie, "Infection Location");
            serieInfectionLocation.label.show = true;

            // Creates the seven slices with value 0 in a fixed order that UpdatePieChart relies
            // on by index.
            chart.AddData(0, 0, "Home");
            chart.AddData(0, 0, "Club");
            chart.AddData(0, 0, "Supermarket");
            chart.AddData(0, 0, "Store");
            chart.AddData(0, 0, "School");
            chart.AddData(0, 0, "Restaurant");
            chart.AddData(0, 0, "Outside");
        }

        private void OnDestroy()
        {
            // Removing the handlers from the static events stops them from calling into a
            // destroyed component.
            SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
            DataMonitoring.OnNewInfectionLocation -= DataMonitoring_OnNewInfectionLocation;
        }
    }
}
