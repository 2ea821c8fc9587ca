/*
 * Drives the simulation through its controls as a player would: Sim.Click presses named buttons,
 * Program.Apply sets named controls, Sim.Frames and Sim.Until step time, and the tests then check
 * the SimulationController state, Time.timeScale, panels, cameras and materials. Each test begins
 * with Sim.Load; most then call Sim.Start with key=value settings. Together they cover the end
 * window, pausing and speed, menus, agent selection and camera follow, indicators and info panels,
 * fades, sounds, scene reload and the update-loop relay.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ControlTests
{
    /// <summary>
    /// A property, so each read asks the current singleton and a test never holds a stale state
    /// after clicks or a reload.
    /// </summary>
    private static SimulationController.SimulationState State => Singleton<SimulationController>.Instance().simulationState;

    private static void ShortRunToTheEnd()
    {
        // Fails the test if the end window has not opened within 3000 frames; callers pass a short
        // infDuration so the epidemic ends well before that.
        Assert.True(Sim.Until(() => Sim.EndWindowOpen, 3000));
    }

    [Fact]
    public void EndWindowButtonsContinueRestartOrGoToTheSettings()
    {
        Sim.Load();
        Sim.Start("populationSize=10", "timeScale=3", "infDuration=0/6");
        ShortRunToTheEnd();
        // Opening the end window pauses the run: the state is paused and timeScale drops to 0.
        Assert.Equal(SimulationController.SimulationState.paused, State);
        Assert.Equal(0f, Time.timeScale);
        List<string> hours = Sim.Find<XCharts.LineChart>("LineChart").xAxis0.data;
        // The last two x-axis labels must differ, so the final hour is not added to the chart
        // twice when the run ends.
        Assert.NotEqual(hours[^2], hours[^1]);

        Sim.Click("EndContinue");
        Assert.False(Sim.EndWindowOpen);
        Assert.Equal(SimulationController.SimulationState.running, State);
        // Continue resumes with the timeScale of 3 given at start.
        Assert.Equal(3f, Time.timeScale);

        Sim.Click("Restart");
        ShortRunToTheEnd();
        Sim.Click("EndRestart");
        Assert.False(Sim.EndWindowOpen);
        Assert.Equal(SimulationController.SimulationState.running, State);
        // After EndRestart the totals start over, so the test expects a single infection counted.
        Assert.Equal(1, DataMonitoring.end_TotalNrOfInfections);

        ShortRunToTheEnd();
        Sim.Click("EndSettings");
        Assert.False(Sim.EndWindowOpen);
        Assert.True(Sim.Find("PreSettings").activeSelf);
        Assert.Equal(SimulationController.SimulationState.paused, State);
    }

    [Fact]
    public void PlayPausePausesAndResumesAndTheSpeedSliderSetsTheTimeScale()
    {
        Sim.Load();
        Sim.Start("populationSize=10", "timeScale=2");
        Sim.Frames(30);
        ToggleButton playPause = Sim.Find<ToggleButton>("PlayPause");
        // While running the toggled icon shows; a click pauses, swaps to the default icon and
        // freezes hoursPassedSinceStart over 60 frames.
        Assert.True(playPause.toggledIcon.gameObject.activeSelf);

        Sim.Click("PlayPause");
        int hours = IngameCalendar.hoursPassedSinceStart;
        Sim.Frames(60);
        Assert.Equal(SimulationController.SimulationState.paused, State);
        Assert.Equal(hours, IngameCalendar.hoursPassedSinceStart);
        Assert.True(playPause.defaultIcon.gameObject.activeSelf);
        // A speed set while paused moves the slider to 7 but leaves timeScale at 0; on resume the
        // test expects the start value 2 back, and only a speed change while running sets
        // timeScale, the hour's duration and the slider together.
        Program.Apply("SimulationSpeed", "7");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(7f, Sim.Find<Slider>("timeScale").value);

        Sim.Click("PlayPause");
        Assert.Equal(SimulationController.SimulationState.running, State);
        Assert.Equal(2f, Time.timeScale);
        Program.Apply("SimulationSpeed", "4");
        Assert.Equal(4f, Time.timeScale);
        Assert.Equal(4f, IngameCalendar.durationOfOneIngameHour);
        Assert.Equal(4f, Sim.Find<Slider>("timeScale").value);
        Assert.True(playPause.toggledIcon.gameObject.activeSelf);
    }

    [Fact]
    public void HourlyTickFollowsTheTimeScaleSetAtStart()
    {
        foreach (int timeScale in new[] { 2, 4 })
        {
            Sim.Load();
            Sim.Start("populationSize=5", "timeScale=" + timeScale);
            Sim.Frames(60);
            // After 60 frames the test expects timeScale squared hours: a scale of 2 gives 4
            // hours, a scale of 4 gives 16.
            Assert.Equal(timeScale * timeScale, IngameCalendar.hoursPassedSinceStart);
        }
    }

    [Fact]
    public void SettingsMenuPausesAndResumesOnlyWhatWasRunning()
    {
        Sim.Load();
        Sim.Start("populationSize=5");
        Sim.Click("Menu");
        Assert.True(Sim.Find("MenuPanel").activeSelf);
        Assert.Equal(SimulationController.SimulationState.paused, State);
        Sim.Click("MenuClose");
        Assert.False(Sim.Find("MenuPanel").activeSelf);
        Assert.Equal(SimulationController.SimulationState.running, State);

        // Once the player has paused, opening and closing the menu must leave the run paused: the
        // menu resumes only a run it paused itself.
        Sim.Click("PlayPause");
        Sim.Click("Menu");
        Sim.Click("MenuClose");
        Assert.Equal(SimulationController.SimulationState.paused, State);

        Sim.Click("Menu");
        Sim.Click("FullScreen");
        Assert.True(Screen.fullScreen);
        // NewSimulation returns to the pre-settings, closes the menu and keeps the run paused.
        Sim.Click("NewSimulation");
        Assert.True(Sim.Find("PreSettings").activeSelf);
        Assert.False(Sim.Find("MenuPanel").activeSelf);
        Assert.Equal(SimulationController.SimulationState.paused, State);
        Sim.Click("Menu");
        Sim.Click("Quit");
        Assert.True(Player.quitRequested);
    }

    [Fact]
    public void ClickedAgentShowsItsArrowInfoAndTheCamerasFollowIt()
    {
        Sim.Load();
        // With ten nurses among ten agents the selected agent is a nurse, the last line of the
        // info text.
        Sim.Start("populationSize=10", "timeScale=1", "nrOfNurses=10", "useQuarantine=false");
        // Waits up to 600 frames for an agent outdoors with a path, so the selected agent is
        // walking in the open.
        Sim.Until(() => AgentSpawner.spawnedAgents.Any(a => !a.isInsideHouse && a.navMeshAgent.hasPath), 600);
        Agent agent = AgentSpawner.spawnedAgents.First(a => !a.isInsideHouse && a.navMeshAgent.hasPath);
        Camera main = Camera.main;
        // Placing the main camera 20 units above the agent and turning it towards the agent puts
        // the agent at the screen centre, where the click is made.
        main.transform.position = agent.transform.position + new Vector3(0, 20, 0);
        main.transform.LookAt(agent.transform);

        Player.Click(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        Sim.Frames(1);

        Assert.True(agent.arrowIndicator.arrowMeshRenderer.enabled);
        Assert.True(Sim.Find("AgentInfoPanelContent").activeSelf);
        string[] lines = Sim.Find<TextMeshProUGUI>("AgentInfoText").text.Split('\n');
        // Expected lines: the age range name, the severe-case risk as a percentage, Yes or No for
        // anti-vaxxer, then '-' for a susceptible agent or else its place 'Outside', and finally
        // the role.
        Assert.Equal(new[] { agent.ageGroup.ageRangeName, agent.ageGroup.severeCaseRiskProbability + "%", agent.isAntiVaxxer ? "Yes" : "No", agent.infection.infectionState == Infection.InfectionState.susceptible ? "-" : "Outside", "Nurse" }, lines);
        Camera pov = Sim.Find<Camera>("CameraPOV");
        Vector3 offset = pov.transform.position - agent.transform.position;
        Sim.Frames(30);
        // After 30 more frames the POV camera keeps the same offset from the moving agent, and the
        // bird's-eye camera sits 15 units straight above it.
        Assert.Equal(offset, pov.transform.position - agent.transform.position);
        Assert.Equal(new Vector3(0, 15, 0), Sim.Find("CameraBirdsEye").transform.position - agent.transform.position);

        // Each CameraSwitch click activates one camera object and deactivates the other.
        Sim.Click("CameraSwitch");
        Assert.True(Sim.Find("CameraBirdsEye").activeSelf);
        Assert.False(pov.gameObject.activeSelf);
        Sim.Click("CameraSwitch");
        Assert.True(pov.gameObject.activeSelf);
    }

    [Fact]
    public void CityIndicatorsShowWhetherEachHouseIsOpen()
    {
        Sim.Load();
        Sim.Start("populationSize=5");
        Sim.Frames(2);
        // The first click shows the indicators; a frame later each house's open and closed markers
        // match CheckIfOpen, and at least one house is expected closed so both markers are
        // exercised. The second click hides every marker.
        Sim.Click("CityIndicators");
        Sim.Frames(1);

        foreach (House_Base house in UnityEngine.Object.FindObjectsOfType<House_Base>())
        {
            Assert.Equal(house.CheckIfOpen(), house.openIndicator.openIndicator.activeSelf);
            Assert.Equal(!house.CheckIfOpen(), house.openIndicator.closedIndicator.activeSelf);
        }
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<House_Base>(), h => !h.isOpen);
        Sim.Click("CityIndicators");
        Assert.All(UnityEngine.Object.FindObjectsOfType<OpenIndicator>(), i => Assert.False(i.openIndicator.activeSelf || i.closedIndicator.activeSelf));
    }

    [Fact]
    public void InfoButtonOpensTheParameterTextAndCloseHidesIt()
    {
        Sim.Load();
        // Runs on the pre-settings screen without Sim.Start; each info button replaces the panel
        // text with its own parameter's bold heading.
        Sim.Click("info_populationSize");
        Assert.True(Sim.Find("ParameterInfoPanel").activeSelf);
        Assert.StartsWith("<b>Population size:</b>", Sim.Find<TextMeshProUGUI>("ParameterInfoText").text);
        Sim.Click("info_numberOfSimRuns");
        Assert.StartsWith("<b>Number of Simulation Runs:</b>", Sim.Find<TextMeshProUGUI>("ParameterInfoText").text);
        Sim.Click("InfoClose");
        Assert.False(Sim.Find("ParameterInfoPanel").activeSelf);
    }

    [Fact]
    public void StatisticsPanelExpandableContentAndRadiusSpriteFollowTheirControls()
    {
        Sim.Load();
        Camera city = Sim.Find<Camera>("CameraCity");
        // The city camera takes 70% of the width beside the statistics; hiding the statistics
        // disables their camera, gives the city the full screen and shows the hidden icon.
        Assert.Equal(new Rect(0, 0, 0.7f, 1), city.rect);
        Program.Apply("Statistics", "false");
        Assert.False(Sim.Find<Camera>("CameraStatistics").enabled);
        Assert.Equal(new Rect(0, 0, 1, 1), city.rect);
        Assert.True(Sim.Find("StatisticsHiddenIcon").activeSelf);
        Program.Apply("Statistics", "true");
        Assert.True(Sim.Find<Camera>("CameraStatistics").enabled);

        Assert.False(Sim.Find("ExpandedContent").activeSelf);
        Program.Apply("ExpandableContent", "true");
        Assert.True(Sim.Find("ExpandedContent").activeSelf);
        Assert.False(Sim.Find("CollapsedContent").activeSelf);

        Program.Apply("infDistance", "1.5");
        // An infDistance of 1.5 is expected to size the radius sprite at 30 by 30, twenty times
        // the distance.
        Assert.Equal(new Vector2(30, 30), Sim.Find<RectTransform>("InfectionRadiusSprite").sizeDelta);
    }

    [Fact]
    public void CityMaterialsAndFadingObjectsFadeOutAndIn()
    {
        Sim.Load();
        Sim.Start("populationSize=5");
        // The shared material is kept, so the fade must change that material itself: its alpha
        // reaches 0.3 within 70 frames and returns to 1 after the second click.
        Material house = Sim.Find<MeshRenderer>("House_Store").sharedMaterial;
        Sim.Click("MaterialFade");
        Sim.Frames(70);
        Assert.Equal(0.3f, house.color.a, 3);
        Sim.Click("MaterialFade");
        Sim.Frames(70);
        Assert.Equal(1f, house.color.a, 3);

        FadingObject fading = Sim.Find<FadingObject>("FadingObject");
        Sim.Click("FadeOut");
        Sim.Frames(70);
        // FadeOut ends at alpha 0 with the object deactivated; FadeIn reactivates it at once,
        // before any frame, and then fades back to 1.
        Assert.Equal(0f, fading.GetFirstFoundObjectAlpha());
        Assert.False(fading.gameObject.activeSelf);
        Sim.Click("FadeIn");
        Assert.True(fading.gameObject.activeSelf);
        Sim.Frames(70);
        Assert.Equal(1f, fading.GetFirstFoundObjectAlpha());
    }

    [Fact]
    public void ButtonsPlayTheirClickSound()
    {
        Sim.Load();
        AudioSource source = Sim.Find<AudioSource>("UiSoundsAudioManager");
        // Volume and pitch are moved off 1 first, so the asserts show that a button click sets
        // both back to 1.
        source.volume = 0.2f;
        source.pitch = 2f;
        Sim.Click("info_populationSize");
        Assert.Equal(1f, source.volume);
        Assert.Equal(1f, source.pitch);
    }

    [Fact]
    public void ReloadKeepsTheSingletonsAndRebuildsTheScene()
    {
        Sim.Load();
        Sim.Start("populationSize=7");
        Sim.Frames(2);
        Dictionary<string, int> handlers = Handlers();
        VirusParameters virus = Singleton<VirusParameters>.Instance();
        GameObject oldStart = Sim.Find("Start");

        // The scene is rebuilt: the old Start object is destroyed and so tests false, a new one
        // replaces it and the pre-settings show, while the singletons survive with their values
        // and one instance each.
        Singleton<SimulationController>.Instance().ReloadScene();
        Sim.Frames(1);

        Assert.Same(virus, Singleton<VirusParameters>.Instance());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<VirusParameters>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SimulationController>());
        Assert.Equal(7, Singleton<CityParameters>.Instance().populationSize);
        Assert.False(oldStart);
        Assert.True(Sim.Find("PreSettings").activeSelf);
        Assert.NotSame(oldStart, Sim.Find("Start"));

        Sim.Start("populationSize=7");
        Sim.Frames(2);
        // After a second start every static event holds as many handlers as before the reload, so
        // no subscription is doubled or lost.
        Assert.Equal(handlers, Handlers());
    }

    /// <summary>How many handlers each static event of the scripts holds.</summary>
    private static Dictionary<string, int> Handlers() => typeof(Agent).Assembly.GetTypes()
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType))
        .ToDictionary(f => f.DeclaringType.Name + "." + f.Name, f => ((Delegate)f.GetValue(null))?.GetInvocationList().Length ?? 0);

    [Fact]
    public void TestingObjectsSwitchThemselvesOffAtLoad()
    {
        Sim.Load();
        Assert.False(Sim.Find("Testing").activeSelf);
    }

    [Fact]
    public void UpdateLoopRelaysOnlyWhileRunning()
    {
        Sim.Load();
        int updates = 0;
        // The counter follows the static relay event: nothing before Start, one call per frame
        // while running, none while paused.
        SimulationUpdateLoop.SimulationUpdateCalled += () => updates++;
        Sim.Frames(5);
        Assert.Equal(0, updates);
        Sim.Start("populationSize=5");
        Sim.Frames(5);
        Assert.Equal(5, updates);
        Sim.Click("PlayPause");
        Sim.Frames(5);
        Assert.Equal(5, updates);
    }
}
