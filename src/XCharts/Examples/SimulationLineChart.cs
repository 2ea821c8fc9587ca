/*
 * Draws a live line chart of epidemic statistics from DataMonitoring and collects finished runs
 * for an averaged export. InitLines runs on Start and on each simulation start, clears the chart
 * and recreates eleven series in a fixed order that UpdateLineChartEntries writes to by index.
 * Every tenth SimulationUpdateCalled adds one sample, labelled with the elapsed in-game time. When
 * the pandemic ends, a final sample is added once, guarded by endChartDataSet. For batches,
 * AddCurentChartToDataSet stores a run with its x labels turned into hours, and WriteDataSetToFile
 * pads all runs to equal length, writes them, then writes their point-by-point average.
 */
using System.Collections.Generic;
using UnityEngine;
using XCharts;


namespace XCharts.Examples
{
    [DisallowMultipleComponent]
    public class SimulationLineChart : MonoBehaviour
    {

        public DataMonitoring dataMonitoring;
        public IngameCalendar ingameCalendar;

        private LineChart chart;

        Serie serieTotalNrOfInfected;
        Serie serieTotalNrOfSusceptible;
        Serie serieTotalNrOfImmune;

        Serie serieTotalNrOfPrematureDeaths;
        Serie serieTotalNrOfQuarantined;
        Serie serieTotalNrOfSeverCase;
        Serie serieTotalNrOfHospitalized;
        Serie serieTotalNrOfVaccinated;
        Serie serieTotalNrOfReproductionValue;
        Serie serieTotalNrOfEffectiveReproductionValue;
        Serie serieTotalNrOfContactsPerHour;

        Serie serieOverallNrOfSevereCases;
        Serie serieOverallNrOfQuarantined;



        /// <summary>
        /// Counts simulation update calls; InitLines does not reset it, so the throttle's phase
        /// carries over from one run to the next.
        /// </summary>
        int frames;
        /// <summary>
        /// Samples added since the last InitLines; the paused end-of-pandemic branch needs more
        /// than one.
        /// </summary>
        int drawnChartEntries;
        /// <summary>
        /// Set once the final sample is in and cleared by InitLines; it keeps the paused branch of
        /// UpdateLineChart from adding a second final point.
        /// </summary>
        public bool endChartDataSet;
        XAxis xAxisWithBiggestDataCount;


        /// <summary>
        /// Static, so one value throttles every instance.
        /// </summary>
        public static int updateEveryXFrames = 10;

        void Awake()
        {
            SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
            SimulationUpdateLoop.SimulationUpdateCalled += SimulationUpdate_SimulationUpdateCalled;
            DataMonitoring.OnPandemicEnded += DataMonitoring_OnPandemicEnded;
        }

        private void DataMonitoring_OnPandemicEnded()
        {
            // The pandemic-ended event adds its sample without checking the flag, then sets it so
            // the paused branch in UpdateLineChart skips its own final sample.
            UpdateLineChartEntries();
            chart.RefreshChart();
            endChartDataSet = true;
        }

        private void SimulationUpdate_SimulationUpdateCalled()
        {
            UpdateLineChart();
        }
        private void SimulationController_OnSimulationStarted()
        {
            InitLines();
            chart.RefreshChart();
        }

        void Start()
        {
            InitLines();
            chart.RefreshChart();
        }

        void UpdateLineChart()
        {
            // When the pandemic has ended and time is paused, the end point is added once and the
            // chart redrawn, skipping the frame throttle.
            if(dataMonitoring.pandemicHasEnded && drawnChartEntries > 1 && Time.timeScale == 0)
            {
                if (endChartDataSet) return;
                endChartDataSet = true;
                UpdateLineChartEntries();
                chart.RefreshChart();
                return;
            }
            frames++;
            // With updateEveryXFrames at 10, samples are added on calls 10, 20, 30 and so on;
            // calls in between only count.
            if (frames % updateEveryXFrames != 0) return;
            UpdateLineChartEntries();
        }

      

        void UpdateLineChartEntries()
        {
            var gameTimeSpan = ingameCalendar.TimePassedSinceStart();
            string hoursAndDaysString = "";
            // Label examples: 2 days 5 hours gives "2d/5h", 5 hours gives "5h", and under one hour
            // gives an empty label, which SplitHoursAndDaysStringToHours later reads as 0.
            if (gameTimeSpan.Days > 0)
            {
                hoursAndDaysString = gameTimeSpan.Days + "d" + "/" + gameTimeSpan.Hours + "h";
            }
            else if (gameTimeSpan.Hours > 0)
            {
                hoursAndDaysString = gameTimeSpan.Hours + "h";
            }
            chart.AddXAxisData(hoursAndDaysString);


            // Series indices follow the order of AddSerie in InitLines.
            chart.AddData(0, DataMonitoring.totalNrOfInfected);
            chart.AddData(1, DataMonitoring.totalNrOfSusceptible);
            chart.AddData(2, DataMonitoring.totalNrOfImmune);
            chart.AddData(3, DataMonitoring.totalNrDeaths);
            chart.AddData(4, DataMonitoring.totalNrOfQuarantined);
            chart.AddData(5, DataMonitoring.totalNrSevereCases);
            chart.AddData(6, DataMonitoring.totalNrHospitalized);
            chart.AddData(7, DataMonitoring.totalNrVaccinated);
            chart.AddData(8, DataMonitoring.basicReproductionNumber);
            chart.AddData(9, DataMonitoring.effectiveReproductionNumber);
            chart.AddData(10, DataMonitoring.averageNrOfContactsInOneHour);

            drawnChartEntries++;
        }


        void InitLines()
        {
            // Reuses the LineChart on this object or adds one, so InitLines can run at Start and
            // again on every simulation start without piling up components.
            chart = gameObject.GetComponent<LineChart>();
            if (chart == null)
            {
                chart = gameObject.AddComponent<LineChart>();
            }
            chart.yAxis0.minMaxType = Axis.AxisMinMaxType.Default;


            // Clearing all data and series first is what lets the eleven AddSerie calls below land
            // at indices 0 to 10.
            chart.RemoveData();

            endChartDataSet = false;

            drawnChartEntries = 0;


            serieTotalNrOfInfected = chart.AddSerie(SerieType.Line, "Infected");
            serieTotalNrOfSusceptible = chart.AddSerie(SerieType.Line, "Susceptible");
            serieTotalNrOfImmune = chart.AddSerie(SerieType.Line, "Immune");

            serieTotalNrOfPrematureDeaths = chart.AddSerie(SerieType.Line, "Premature Deaths");
            serieTotalNrOfQuarantined = chart.AddSerie(SerieType.Line, "Quarantined");
            serieTotalNrOfSeverCase = chart.AddSerie(SerieType.Line, "Severe Cases");
            serieTotalNrOfHospitalized = chart.AddSerie(SerieType.Line, "Hospitalized");
            serieTotalNrOfVaccinated = chart.AddSerie(SerieType.Line, "Vaccinated");
            serieTotalNrOfReproductionValue = chart.AddSerie(SerieType.Line, "R0");
            serieTotalNrOfEffectiveReproductionValue = chart.AddSerie(SerieType.Line, "Reff");
            serieTotalNrOfContactsPerHour = chart.AddSerie(SerieType.Line, "Contacts");


            // Sharing one stack name draws the infected, susceptible and immune areas on top of
            // each other, so their combined height tracks their sum.
            serieTotalNrOfImmune.stack = "test";
            serieTotalNrOfInfected.stack = "test";
            serieTotalNrOfSusceptible.stack = "test";

            // Activates indices 0 to 8, nine series up to R0; Reff and Contacts at 9 and 10 keep
            // whatever state the chart gives them.
            for (int i = 0; i <= 8; i++)
            {
                EnableSeriesByIndex(i);
            }


            ChangeLineType();
            LineAreaStyleSettings();
            LineSymbolSettings();
        }

        void ChangeLineType()
        {
            serieTotalNrOfInfected.lineType = LineType.Smooth;
            serieTotalNrOfSusceptible.lineType = LineType.Smooth;
            serieTotalNrOfImmune.lineType = LineType.Smooth;

            serieTotalNrOfPrematureDeaths.lineType = LineType.Smooth;
            serieTotalNrOfQuarantined.lineType = LineType.Smooth;
            serieTotalNrOfSeverCase.lineType = LineType.Smooth;
            serieTotalNrOfHospitalized.lineType = LineType.Smooth;
            serieTotalNrOfVaccinated.lineType = LineType.Smooth;
            serieTotalNrOfReproductionValue.lineType = LineType.Smooth;
            serieTotalNrOfEffectiveReproductionValue.lineType = LineType.Smooth;
            serieTotalNrOfContactsPerHour.lineType = LineType.Smooth;
        }

        void LineAreaStyleSettings()
        {
            // Area fill goes only on the eight count series, not on R0, Reff or Contacts.
            serieTotalNrOfInfected.areaStyle.show = true;
            serieTotalNrOfSusceptible.areaStyle.show = true;
            serieTotalNrOfImmune.areaStyle.show = true;

            serieTotalNrOfPrematureDeaths.areaStyle.show = true;
            serieTotalNrOfQuarantined.areaStyle.show = true;
            serieTotalNrOfSeverCase.areaStyle.show = true;
            serieTotalNrOfHospitalized.areaStyle.show = true;
            serieTotalNrOfVaccinated.areaStyle.show = true;

        }


        void LineSymbolSettings()
        {
            serieTotalNrOfInfected.symbol.type = SerieSymbolType.None;
            serieTotalNrOfSusceptible.symbol.type = SerieSymbolType.None;
            serieTotalNrOfImmune.symbol.type = SerieSymbolType.None;

            serieTotalNrOfPrematureDeaths.symbol.type = SerieSymbolType.None;
            serieTotalNrOfQuarantined.symbol.type = SerieSymbolType.None;
            serieTotalNrOfSeverCase.symbol.type = SerieSymbolType.None;
            serieTotalNrOfHospitalized.symbol.type = SerieSymbolType.None;
            serieTotalNrOfVaccinated.symbol.type = SerieSymbolType.None;
            serieTotalNrOfReproductionValue.symbol.type = SerieSymbolType.None;
            serieTotalNrOfEffectiveReproductionValue.symbol.type = SerieSymbolType.None;
            serieTotalNrOfContactsPerHour.symbol.type = SerieSymbolType.None;
        }


        public void ToggleSeriesByIndex(int index)
        {
            if (chart.series.IsActive(index))
            {
                chart.series.SetActive(index, false);
            }
            else
            {
                chart.series.SetActive(index, true);
            }
        }

        public void EnableSeriesByIndex(int index)
        {
            chart.series.SetActive(index, true);
        }

        public void DisableSeriesByIndex(int index)
        {
            chart.series.SetActive(index, false);
        }

        public void WriteAllDataToCSV()
        {
            FixXValuesOfSeries(chart.series, chart.xAxis0); //since xvalues contain strings so can't be exported as csv
            JsonExporter.WriteSeriesToJson(chart.series, "", true);
            
        }

        void FixXValuesOfSeries(Series series, XAxis xAxis0)
        {
           
            foreach (var s in series.list)
            {
                foreach(var sd in s.data)
                {
                    // Each point's x is replaced with the hours parsed from the axis label at the
                    // same position. This relies on one label per point, as UpdateLineChartEntries
                    // adds them together, and IndexOf finds that position by a linear search for
                    // every point.
                    sd.data[0] = SplitHoursAndDaysStringToHours(xAxis0.data[s.data.IndexOf(sd)]);
                }
            }
        }

        float SplitHoursAndDaysStringToHours(string hoursAndDaysString)
        {
            // Example: "2d/5h" gives d 1, slash 2 and h 4, so days "2" and hours "5h" with the h
            // dropped, giving 2 * 24 + 5 = 53; "5h" gives 5; an empty label has no h and gives 0.
            int d = hoursAndDaysString.IndexOf("d", System.StringComparison.Ordinal);
            int slash = hoursAndDaysString.IndexOf("/", System.StringComparison.Ordinal);
            int h = hoursAndDaysString.IndexOf("h", System.StringComparison.Ordinal);

            
            if (h > 0)
            {
                if (slash > 0)
                {
                    var days = hoursAndDaysString.Substring(0, d);
                    var hours = hoursAndDaysString.Substring(slash + 1);
                    return float.Parse(days) * 24 + float.Parse(hours.Remove(hours.Length - 1));
                }
                else
                {
                    return float.Parse(hoursAndDaysString.Remove(hoursAndDaysString.Length - 1));
                }
            }

            return 0f;
           

        }


        #region DataSet

        List<Series> seriesDataSet = new List<Series>();

        public void WriteDataSetToFile()
        {
            // With no stored runs, nothing is written.
            if (seriesDataSet.Count == 0) return;
            int biggestDataSet = GetBiggestDataSetSize();
            foreach(var series in seriesDataSet)
            {
                // ExtendDataSetSize already pads every run, so only the first pass of this loop
                // changes anything; later passes find every line at the target size.
                ExtendDataSetSize(biggestDataSet);
            }
            string writtenFilePath = JsonExporter.WriteMultipleSeriesToJSON(seriesDataSet);
            // The average is built after padding because CreateAverageSeriesFromDataSet indexes
            // every run by the first run's length; the path returned by the multi-run write is
            // passed on to this second write.
            JsonExporter.WriteSeriesToJson(CreateAverageSeriesFromDataSet(seriesDataSet), writtenFilePath, false);
        }


        int GetBiggestDataSetSize()
        {
            int biggestCount = 0;
            foreach (var series in seriesDataSet)
            {
                // Only the first line of each run is measured; every line of a run gets one point
                // per sample, so the lines share a length.
                if (series.list[0].data.Count > biggestCount)
                {
                    biggestCount = series.list[0].data.Count;
                }
            }
            return biggestCount;
            
        }

        void ExtendDataSetSize(int dataSetTargetSize)
        {
            foreach (var series in seriesDataSet)
            {
                foreach (var line in series.list)
                {
                    int lastIndex = line.data.Count - 1;
                    // Pads with the last y while x steps by one: a last point of (53, 120), 3
                    // points and a target of 5 add (54, 120) and (55, 120).
                    float x = line.data[lastIndex].data[0];
                    float y = line.data[lastIndex].data[1];
                    while (line.dataCount < dataSetTargetSize)
                    {
                        x += 1;
                        line.AddXYData(x, y);
                    }
                }
            }
        }

        public void AddCurentChartToDataSet()
        {
            //XCharts sets series.list[0] to some initialized standard chart values, remove it, otherwise avg calc bugs out
            LineChart chartWithoutDefaultSeries = new LineChart();
            chartWithoutDefaultSeries.series.list.RemoveAt(0);
            foreach(var serie in chart.series.list)
            {
                chartWithoutDefaultSeries.series.list.Add(serie);
            }
            // Axis labels come from the live chart and are matched to points by position.
            FixXValuesOfSeries(chartWithoutDefaultSeries.series, chart.xAxis0);
            seriesDataSet.Add(chartWithoutDefaultSeries.series);
        }

        public void ClearDataSet()
        {
            // Starts a new batch; WriteDataSetToFile does nothing while the list is empty.
            seriesDataSet.Clear();
        }

        /// <summary>
        /// Averages x and y index by index across all runs. All runs must already have equal
        /// lengths, so this is called after padding. The result is built on copies of the first
        /// run's lines, so that run keeps its own values.
        /// </summary>
        Series CreateAverageSeriesFromDataSet(List<Series> seriesDataSet)
        {
            // The number of runs is the divisor; the only caller returns early when there are
            // none.
            int numberOfSeries = seriesDataSet.Count;

            LineChart averageChart = new LineChart();
            averageChart.series.list.RemoveAt(0);
            foreach (var serie in seriesDataSet[0].list)
            {
                Serie averageSerie = averageChart.AddSerie(SerieType.Line, serie.name);
                foreach (var point in serie.data)
                {
                    averageSerie.AddXYData(point.data[0], point.data[1]);
                }
            }


            //X values are all the same for now as the individual runs are always normalized in length
            int seriesDataSetSize = seriesDataSet[0].list[0].data.Count;
            int numberOfLists = averageChart.series.list.Count;
            for (int currentList = 0; currentList < numberOfLists; currentList++)
            {
                for (int valIndex = 0; valIndex < seriesDataSetSize; valIndex++)
                {
                    float avgX = 0f;
                    float avgY = 0f;
                    // Example: three runs with y values of 2, 4 and 9 at one index give an avgY of
                    // 5.
                    for (int j = 0; j < numberOfSeries; j++)
                    {
                        avgX += seriesDataSet[j].list[currentList].data[valIndex].data[0];
                        avgY += seriesDataSet[j].list[currentList].data[valIndex].data[1];
                    }
                    avgX /= numberOfSeries;
                    avgY /= numberOfSeries;
                    averageChart.series.list[currentList].data[valIndex].data[0] = avgX;
                    averageChart.series.list[currentList].data[valIndex].data[1] = avgY;

                }
            }

            return averageChart.series;
        }
        #endregion

        private void OnDestroy()
        {
            // Removing the handlers from the static events stops them from calling into a
            // destroyed component.
            SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
            SimulationUpdateLoop.SimulationUpdateCalled -= SimulationUpdate_SimulationUpdateCalled;
            DataMonitoring.OnPandemicEnded -= DataMonitoring_OnPandemicEnded;
        }
    }
}
