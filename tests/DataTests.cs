/*
 * Checks the data side of the simulation: the monitoring texts, the per-agent contact counter
 * behind the reproduction number, the line and pie charts with their toggles and switch, and the
 * JSON export. Each test loads the scene, starts a run with key=value settings and advances
 * frames. It then compares on-screen text or chart data with the static DataMonitoring counters.
 * Export tests call Folders before Sim.Load, so exports and folder-open requests go to a fresh
 * temporary root they can inspect.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using XCharts;
using XCharts.Examples;

public class DataTests
{
    /// <summary>
    /// PATH as it was when the class loaded. Folders prepends its stub directory to this saved
    /// value, so repeated calls do not keep lengthening PATH.
    /// </summary>
    private static readonly string OriginalPath = Environment.GetEnvironmentVariable("PATH");

    /// <summary>
    /// Reads the text of the TextMeshPro label found under the given name.
    /// </summary>
    private static string Text(string name) => Sim.Find<TextMeshProUGUI>(name).text;

    /// <summary>Exports land in a fresh folder; the opener on PATH records the folders it is asked to open.</summary>
    private static (string exports, string opened) Folders()
    {
        // A new temp root per call keeps the exports and the opened log of one test apart from
        // those of another.
        string root = Directory.CreateTempSubdirectory("exports").FullName;
        // XDG_CONFIG_HOME moves Unity's Linux data path under the root, which is why the exports
        // path returned below starts with unity3d/DefaultCompany/Simulation.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);
        string bin = Directory.CreateDirectory(Path.Combine(root, "bin")).FullName;
        string opener = Path.Combine(bin, "xdg-open");
        // The stub xdg-open appends its first argument, the folder it was asked to open, as one
        // line of the opened log instead of opening anything.
        File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" >> \"" + Path.Combine(root, "opened") + "\"\n");
        // Without the execute bit the shell could not run the stub.
        File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        // Putting bin first makes the stub win over any xdg-open elsewhere on PATH.
        Environment.SetEnvironmentVariable("PATH", bin + ":" + OriginalPath);
        return (Path.Combine(root, "unity3d", "DefaultCompany", "Simulation", "Data_Exports"), Path.Combine(root, "opened"));
    }

    /// <summary>
    /// Polls up to 100 times at 50 ms, about five seconds, because the stub runs as a separate
    /// process and may write after the click returns. A log that never appears yields an empty
    /// array.
    /// </summary>
    private static string[] Opened(string log)
    {
        for (int i = 0; i < 100 && !File.Exists(log); i++)
        {
            Thread.Sleep(50);
        }
        return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
    }

    [Fact]
    public void MonitoringTextsShowTheLiveStatistics()
    {
        Sim.Load();
        Sim.Start("populationSize=20", "timeScale=2", "minInfected=4", "useQuarantine=false", "r0Update=1", "infProbability=100");
        Sim.Frames(400);

        List<Agent> agents = AgentSpawner.spawnedAgents;
        int infected = agents.Count(a => a.infection.infectionState == Infection.InfectionState.infected);
        Assert.Equal("20", Text("totalNrAgentsText"));
        Assert.Equal(infected.ToString(), Text("nrInfectedText"));
        Assert.Equal(agents.Count(a => a.infection.infectionState == Infection.InfectionState.susceptible).ToString(), Text("nrSusceptibleText"));
        // Prevalence is the infected share of the 20 agents with one decimal: 5 infected gives
        // 100/20*5 = 25.0 %.
        Assert.Equal((100f / 20 * infected).ToString("F1") + " %", Text("prevalence"));
        Assert.True(DataMonitoring.averageNrOfContactsInOneHour > 0);
        Assert.True(DataMonitoring.basicReproductionNumber > 0);
        Assert.Equal(DataMonitoring.averageNrOfContactsInOneHour.ToString("F2"), Text("averageContactsText"));
        Assert.Equal(DataMonitoring.basicReproductionNumber.ToString("F2"), Text("basicReproductionNrText"));
        // The effective number scales R0 by the susceptible share: R0 2.40 with 10 of 20
        // susceptible gives 1.20.
        Assert.Equal((DataMonitoring.basicReproductionNumber * DataMonitoring.totalNrOfSusceptible / 20f).ToString("F2"), Text("effectiveReproductionNrText"));
        // These settings enable neither vaccination nor lockdowns, and both labels are expected to
        // show a dash.
        Assert.Equal("-", Text("vaccineDoses"));
        Assert.Equal("-", Text("lockdownStage"));
    }

    [Fact]
    public void ReproductionNumberAveragesTheContactsOfEachTimeFrame()
    {
        Sim.Load();
        Sim.Start("populationSize=1", "r0Update=1", "timeScale=1");
        // The single agent's counter is driven by hand: each value is planted as the contact total
        // of the current time frame.
        ReproductionNumber counter = AgentSpawner.spawnedAgents[0].infection.reproductionNumber;
        foreach (int contacts in new[] { 3, 5, 4 })
        {
            counter.nrOfContactsInTimeFrameAll = contacts;
            // The counter returns to 0 when a time frame closes and its total is pushed onto the
            // list. Waiting for 0, capped at 120, therefore moves on to the next frame.
            Sim.Until(() => counter.nrOfContactsInTimeFrameAll == 0, 120);
        }

        Assert.Equal(new List<int> { 3, 5, 4 }, counter.contactsInTimeFrameList.Take(3));
        // The average of 3, 5 and 4 is 12/3 = 4.
        Assert.Equal(4f, counter.averageNumberOfContactsInTimeFrame);
    }

    [Fact]
    public void ChartsFollowTheRunAndTheirTogglesAndSwitch()
    {
        Sim.Load();
        Sim.Start("populationSize=20", "timeScale=2", "minInfected=4", "useQuarantine=false", "infProbability=100");
        LineChart line = Sim.Find<LineChart>("LineChart");
        Sim.Frames(100);
        // The point count after 100 frames is the baseline for growth.
        int points = line.series.list[0].dataCount;
        Sim.Frames(600);

        // There are 11 series, matching the 11 keys the export test expects.
        Assert.Equal(11, line.series.list.Count);
        // 600 more frames must add at least 9 points. The last y of series 0 equals the infected
        // total, and the x axis keeps one label per point.
        Assert.True(line.series.list[0].dataCount >= points + 9);
        Assert.Equal(DataMonitoring.totalNrOfInfected, line.series.list[0].data.Last().data[1]);
        Assert.Equal(line.series.list[0].dataCount, line.xAxis0.data.Count);
        // Program.Apply sets the toggle by name; toggle 3 hides and then shows series 3 again.
        Program.Apply("LineChartToggle3", "false");
        Assert.False(line.series.IsActive(3));
        Program.Apply("LineChartToggle3", "true");
        Assert.True(line.series.IsActive(3));

        PieChart pie = Sim.Find<PieChart>("PieChart");
        Assert.True(DataMonitoring.end_TotalNrOfInfections > 1);
        // The pie slices sum to one less than the final total of infections, and slice 0 holds the
        // home location count.
        Assert.Equal(DataMonitoring.end_TotalNrOfInfections - 1, pie.series.list[0].data.Sum(d => d.data[1]));
        Assert.Equal(DataMonitoring.nrLocationHome, pie.series.list[0].data[0].data[1]);

        // Only one chart is visible at a time; ChartSwitch swaps the line chart for the pie chart
        // and back.
        Assert.False(pie.gameObject.activeSelf);
        Sim.Click("ChartSwitch");
        Assert.True(pie.gameObject.activeSelf);
        Assert.False(line.gameObject.activeSelf);
        Sim.Click("ChartSwitch");
        Assert.True(line.gameObject.activeSelf);
    }

    [Fact]
    public void ExportWritesTheLineChartToJsonAndOpensTheFolder()
    {
        (string exports, string opened) = Folders();
        Sim.Load();
        Sim.Start("populationSize=10", "timeScale=2");
        Sim.Frames(100);
        // The Infected points read before the export give the point count expected for every
        // exported series.
        List<SerieData> infected = Sim.Find<LineChart>("LineChart").series.list[0].data;

        Sim.Click("Export");

        // Each export creates exactly one new subfolder under the exports path.
        string folder = Directory.GetDirectories(exports).Single();
        JObject data = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(folder, "SynthesizedData.json")))["data"];
        // The data object keys, in this order, mirror the 11 line series.
        Assert.Equal(new[] { "Infected", "Susceptible", "Immune", "Premature Deaths", "Quarantined", "Severe Cases", "Hospitalized", "Vaccinated", "R0", "Reff", "Contacts" }, data.Properties().Select(p => p.Name));
        // Each key holds an array of runs; element 0 is this run's list of x/y points.
        JArray points = (JArray)data["Susceptible"][0];
        Assert.Equal(infected.Count, points.Count);
        Assert.Equal(DataMonitoring.totalNrOfSusceptible, points.Last()["y"].Value<float>());
        Assert.True(points.Last()["x"].Value<float>() > points.First()["x"].Value<float>());
        Assert.True(File.Exists(Path.Combine(folder, "Separated_Values", "Infected.json")));
        // The opener stub must be asked to open exactly the new folder.
        Assert.Equal(new[] { folder }, Opened(opened));

        Sim.Click("Export");
        // A second click writes a second folder. Across both folders Infected holds two runs in
        // total, so each export carries only its own run rather than adding to the earlier one.
        Assert.Equal(2, Directory.GetDirectories(exports).Sum(f => ((JArray)JObject.Parse(File.ReadAllText(Path.Combine(f, "SynthesizedData.json")))["data"]["Infected"]).Count));
    }

    [Fact]
    public void AutomatedRunsRerunAndWriteEveryRunAndTheAverage()
    {
        (string exports, string opened) = Folders();
        Sim.Load();
        Sim.Start("populationSize=10", "timeScale=3", "infDuration=0/6", "useAutomation=true", "numberOfAutomaticSimRuns=2");
        int starts = 0;
        // The handler is attached after Start, and it is expected to see two starts, one per
        // automatic run.
        SimulationController.OnSimulationStarted += () => starts++;
        int openFrames = 0;

        // openFrames counts consecutive frames with the end window open and resets to 0 otherwise.
        // More than 60 in a row means no further run has started; the wait is capped at 5000.
        Assert.True(Sim.Until(() => (openFrames = Sim.EndWindowOpen ? openFrames + 1 : 0) > 60, 5000));

        Assert.Equal(2, starts);
        string folder = Directory.GetDirectories(exports).Single();
        // Automated runs share one folder ending in _Automated. It holds one file per run,
        // numbered from 0, and an averaged SynthesizedData.json with all 11 keys.
        Assert.EndsWith("_Automated", folder);
        Assert.Equal(new[] { "SynthesizedData0.json", "SynthesizedData1.json" }, Directory.GetFiles(Path.Combine(folder, "Individual_SimRuns")).Select(Path.GetFileName).Order());
        JObject average = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(folder, "SynthesizedData.json")))["data"];
        Assert.Equal(11, average.Count);
        Assert.Contains(folder, Opened(opened));
    }

    [Fact]
    public void ExportAveragesRunsOfDifferentLength()
    {
        (string exports, _) = Folders();
        Sim.Load();
        // The same chart object is reached both as the project's SimulationLineChart and as the
        // chart library's LineChart.
        SimulationLineChart lineChart = Sim.Find<SimulationLineChart>("LineChart");
        LineChart chart = Sim.Find<LineChart>("LineChart");
        List<Serie> runs = new List<Serie>();
        foreach (float[] run in new[] { new[] { 2f, 4f }, new[] { 6f, 8f, 10f } })
        {
            // Each pass rebuilds the chart with a single Infected series of hour labels and
            // values, then stores it as one run.
            chart.RemoveData();
            Serie serie = chart.AddSerie(SerieType.Line, "Infected");
            runs.Add(serie);
            for (int i = 0; i < run.Length; i++)
            {
                chart.AddXAxisData(i + "h");
                chart.AddData(0, run[i]);
            }
            lineChart.AddCurentChartToDataSet();
        }

        lineChart.WriteDataSetToFile();

        string folder = Directory.GetDirectories(exports).Single();
        JArray average = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(folder, "SynthesizedData.json")))["data"]["Infected"][0];
        // Runs are averaged index by index, with the shorter run padded by its last value: (2+6)/2
        // = 4, (4+8)/2 = 6, (4+10)/2 = 7. The x values are the indices behind the 0h, 1h and 2h
        // labels.
        Assert.Equal(new[] { 4f, 6f, 7f }, average.Select(p => p["y"].Value<float>()));
        Assert.Equal(new[] { 0f, 1f, 2f }, average.Select(p => p["x"].Value<float>()));
        // The padding is written into the first run's own serie, which now reads 2, 4, 4.
        Assert.Equal(new[] { 2f, 4f, 4f }, runs[0].data.Select(p => p.data[1]));
    }
}
