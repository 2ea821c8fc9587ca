// The host's part: builds in code what the scene and prefab files would hold (build index 0).
// Fields are set as an inspector would set them; buttons and controls are wired as their
// persistent listeners would be. Objects a user acts on carry the names listed in README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;
using XCharts;
using XCharts.Examples;

/// <summary>
/// Each builder below creates objects and returns the piece later steps need. Build passes those
/// references forward: the calendar and monitoring object go to the charts, the city and agent
/// template go to the spawner, the settings root goes to the controls, and the end window and line
/// chart go to the automation object.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Looked up once, when the class is first used. Every material made below shares this shader
    /// and differs only by name.
    /// </summary>
    private static readonly Shader shader = Shader.Find("Standard");
    /// <summary>
    /// All seven DayOfWeek values, Sunday through Saturday, used for houses that open on every day
    /// of the week.
    /// </summary>
    private static readonly DayOfWeek[] everyDay = (DayOfWeek[])Enum.GetValues(typeof(DayOfWeek));
    private static readonly DayOfWeek[] workDays = { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday };
    /// <summary>
    /// Append returns a new sequence, so workDays keeps its five days and shopDays holds six,
    /// Monday to Saturday.
    /// </summary>
    private static readonly DayOfWeek[] shopDays = workDays.Append(DayOfWeek.Saturday).ToArray();

    /// <summary>
    /// The steps run in dependency order: the city and agent template exist before the spawner that
    /// takes them, the in-simulation time slider exists before the settings that point at it, and
    /// the settings root exists before the controls that receive it.
    /// </summary>
    public static void Build()
    {
        // The parameter singletons come first, so they are awake before any control writes to them.
        foreach (Type type in new[] { typeof(CityParameters), typeof(VirusParameters), typeof(HospitalParameters), typeof(QuarantineParameters), typeof(SocialDistancingParameters), typeof(AgentParameters), typeof(VaccineParameters), typeof(Lockdowns), typeof(Professions), typeof(AgeGroups) })
        {
            // The non-generic AddComponent takes the type at run time. Each object is named after
            // its type, so Program.Find can reach it by that name.
            new GameObject(type.Name).AddComponent(type);
        }
        // Fixed tuning numbers written straight into the steering singleton; nothing here derives
        // or checks them.
        SteeringConfig steering = Add<SteeringConfig>("SteeringConfig");
        steering.maxAcceleration = 10f;
        steering.maxVelocity = 2f;
        steering.wanderJitter = 20f;
        steering.wanderPriority = 1f;
        steering.wanderDistance = 1f;
        steering.wanderRadius = 2f;
        steering.separationRadius = 0.5f;
        steering.separationPriority = 2f;
        UiSoundsAudioManager sounds = Add<UiSoundsAudioManager>("UiSoundsAudioManager");
        // The clip pair type is nested and not public, so it is found by name with NonPublic
        // binding and created with Activator. Its fields are set on that same object before it is
        // added to the list.
        Type clipType = typeof(UiSoundsAudioManager).GetNestedType("ClipType", BindingFlags.NonPublic);
        object clickPair = Activator.CreateInstance(clipType);
        clipType.GetField("type").SetValue(clickPair, UiSoundsClipType.Click);
        // A one-sample, one-channel clip at 44100 Hz, not streamed, so the Click entry has a clip
        // object.
        clipType.GetField("clip").SetValue(clickPair, AudioClip.Create("click", 1, 1, 44100, false));
        ((IList)Get(sounds, "clipPairs")).Add(clickPair);

        SimulationController controller = Add<SimulationController>("SimulationController");
        // With this off, nothing runs until the Start button wired in BuildSettings calls the
        // settings panel's StartSimulation. That is the click Program makes after applying its
        // settings.
        controller.startSimulationOnLoad = false;
        Add<SimulationUpdateLoop>("SimulationUpdateLoop");
        IngameCalendar calendar = Add<IngameCalendar>("IngameCalendar");
        // The monitoring component shares the calendar's object, and BuildCharts hands this same
        // instance to both charts.
        DataMonitoring monitoring = calendar.gameObject.AddComponent<DataMonitoring>();

        CityAdministration city = BuildCity();
        // The template goes to both the spawner and the pool. The pool's field is private, so it
        // is written through Set.
        GameObject agentPrefab = BuildAgentPrefab();
        AgentSpawner spawner = Add<AgentSpawner>("AgentSpawner");
        spawner.agentPrefab = agentPrefab;
        spawner.cityAdministration = city;
        Set(Add<ObjectPool>("ObjectPool"), "agentPrefab", agentPrefab);
        Add<JsonExporter>("JsonExporter");
        Sun sun = Add<Sun>("Sun");
        // Sun gets a Light added on its own object, plus the shared calendar.
        sun.light = sun.gameObject.AddComponent<Light>();
        sun.ingameCalendar = calendar;
        Add<Testing>("Testing");

        Camera cameraCity = Add<Camera>("CameraCity");
        cameraCity.tag = "MainCamera";
        // From 60 up and 30 back, the view points down at atan(60/30), about 63 degrees, over the
        // houses laid out between z = -4 and z = 4.
        cameraCity.transform.position = new Vector3(0, 60, -30);
        cameraCity.transform.LookAt(Vector3.zero);
        // Left at its default placement; BuildControls passes it, together with CameraCity, to the
        // statistics panel.
        Camera cameraStatistics = Add<Camera>("CameraStatistics");
        // The date text sits at the top level. Program reads this object's text each time the
        // in-game day changes.
        calendar.dateTimeText = Text("DateTime");

        // Time scale: the in-simulation slider is built before the settings slider that calls it.
        TimeScaleSlider timeScaleSlider = Add<TimeScaleSlider>("TimeScaleSlider");
        // The range 0.1 to 50 matches the timeScale settings slider built in BuildSettings.
        Slider speed = Slider("SimulationSpeed", timeScaleSlider.gameObject, 0.1f, 50f);
        Text("SimulationSpeedText", timeScaleSlider.gameObject);
        timeScaleSlider.ingameCalendar = calendar;
        // The new value is dropped; the listener only calls UpdateTimeScale.
        speed.onValueChanged.AddListener(value => timeScaleSlider.UpdateTimeScale());

        SimulationLineChart lineChart = BuildCharts(monitoring, calendar);
        GameObject preSettings = BuildSettings(timeScaleSlider, calendar);
        // BuildControls needs the settings root returned just above, and it returns the end window
        // that the automation object needs below.
        EndWindow endWindow = BuildControls(preSettings, city, lineChart, cameraCity, cameraStatistics);
        AutomatedSimulations automation = Add<AutomatedSimulations>("AutomatedSimulations");
        automation.gameObject.AddComponent<AudioSource>();
        automation.endWindow = endWindow;
        automation.lineChart = lineChart;
        automation.runText = Text("AutomaticRun", automation.gameObject);
    }

    private static CityAdministration BuildCity()
    {
        CityAdministration city = Add<CityAdministration>("CityAdministration");
        // Skipping from the front drops the mildest stages. Skip(2) leaves {Stage3} for the
        // school, Skip(1) leaves {Stage2, Stage3} for the store, and the restaurant and club take
        // all three. Every other house gets an empty array.
        Lockdowns.LockdownType[] stage1 = { Lockdowns.LockdownType.Stage1, Lockdowns.LockdownType.Stage2, Lockdowns.LockdownType.Stage3 };
        // One type object is shared by all six homes, so a change to it reaches every home.
        HouseTypeScriptableObject home = HouseType("Home", 0, 24, everyDay, new Lockdowns.LockdownType[0], 10f);
        for (int i = 0; i < 6; i++)
        {
            // x = -12.5 + 5i gives -12.5, -7.5, -2.5, 2.5, 7.5 and 12.5 along z = 4. The other
            // seven houses form a row at z = -4, from x = -15 to 15, also 5 apart.
            House<House_Home>(city, "House_Home" + i, new Vector3(-12.5f + 5 * i, 1, 4), home);
        }
        // Open all 24 hours every day, never closed by any lockdown, with no infection probability
        // increase.
        House<House_Hospital>(city, "House_Hospital", new Vector3(-15, 1, -4), HouseType("Hospital", 0, 24, everyDay, new Lockdowns.LockdownType[0], 0f));
        House<House_Supermarket>(city, "House_Supermarket", new Vector3(-10, 1, -4), HouseType("Supermarket", 7, 21, shopDays, new Lockdowns.LockdownType[0], 15f));
        House<House_School>(city, "House_School", new Vector3(-5, 1, -4), HouseType("School", 8, 16, workDays, stage1.Skip(2).ToArray(), 20f));
        House<House_Store>(city, "House_Store", new Vector3(0, 1, -4), HouseType("Store", 9, 20, shopDays, stage1.Skip(1).ToArray(), 15f));
        House<House_Restaurant>(city, "House_Restaurant", new Vector3(5, 1, -4), HouseType("Restaurant", 11, 23, everyDay, stage1, 25f));
        // The only house whose opening hour (20) is above its closing hour (4); it opens Thursday
        // to Saturday.
        House<House_Club>(city, "House_Club", new Vector3(10, 1, -4), HouseType("Club", 20, 4, new[] { DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday }, stage1, 40f));
        House<House_Factory>(city, "House_Factory", new Vector3(15, 1, -4), HouseType("Factory", 6, 22, workDays, new Lockdowns.LockdownType[0], 20f));
        return city;
    }

    private static void House<T>(CityAdministration city, string name, Vector3 position, HouseTypeScriptableObject type) where T : House_Base
    {
        // Parenting each house under the city lets BuildControls collect every house renderer with
        // GetComponentsInChildren.
        GameObject go = Object(name, city.gameObject);
        go.transform.position = position;
        go.transform.localScale = new Vector3(4, 2, 4);
        // Each house gets its own material named after it, so the material manager later receives
        // thirteen distinct materials: six homes and seven other houses.
        go.AddComponent<MeshRenderer>().sharedMaterial = Material(name);
        T house = go.AddComponent<T>();
        house.houseType = type;
        house.waypoint_Entrance = Object("waypoint_Entrance", go).transform;
        // The entrance sits 2.5 units from the center, toward z = 0. A home at z = 4 gets z = 1.5,
        // and a house at z = -4 gets z = -1.5. Both waypoints are at y = 0, while the house body
        // is centered at y = 1. A house at z = 0 would get its entrance on its center, since
        // Math.Sign(0) is 0.
        house.waypoint_Entrance.position = new Vector3(position.x, 0, position.z - 2.5f * Math.Sign(position.z));
        house.waypoint_Center = Object("waypoint_Center", go).transform;
        house.waypoint_Center.position = new Vector3(position.x, 0, position.z);
        // The indicator lives on its own child object. Its open and closed objects both start
        // active, and neither is switched here.
        OpenIndicator indicator = Add<OpenIndicator>("OpenIndicator", go);
        indicator.openIndicator = Object("Open", indicator.gameObject);
        indicator.closedIndicator = Object("Closed", indicator.gameObject);
    }

    private static HouseTypeScriptableObject HouseType(string name, int from, int until, DayOfWeek[] days, Lockdowns.LockdownType[] closedFor, float infectionIncrease)
    {
        HouseTypeScriptableObject type = ScriptableObject.CreateInstance<HouseTypeScriptableObject>();
        // ToList copies the day and lockdown arrays, so each house type owns its lists and the
        // shared static day arrays are never aliased.
        type.houseType = new HouseTypeScriptableObject.HouseTypeStruct
        {
            houseName = name,
            openFromHour = from,
            openUntilHour = until,
            openedDays = days.ToList(),
            closedForLockdownTypes = closedFor.ToList(),
            infProbabilityIncrease = infectionIncrease
        };
        return type;
    }

    private static GameObject BuildAgentPrefab()
    {
        // This single root is the template given to both the spawner and the pool; every part
        // below hangs off it.
        GameObject root = Player.NewPrefab("Agent");
        root.tag = "Agent";
        root.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        root.AddComponent<Agent>();
        root.AddComponent<NavMeshAgent>();
        Animator animator = root.AddComponent<Animator>();
        // Each state name maps to a fresh state instance, so no two states share an object.
        RuntimeAnimatorController states = new RuntimeAnimatorController();
        states.AddState("IsAtHome", ScriptableObject.CreateInstance<HomeState>());
        states.AddState("IsAtSupermarket", ScriptableObject.CreateInstance<SupermarketState>());
        states.AddState("IsAtStore", ScriptableObject.CreateInstance<StoreState>());
        states.AddState("IsAtHospital", ScriptableObject.CreateInstance<HospitalState>());
        states.AddState("IsAtSchool", ScriptableObject.CreateInstance<SchoolState>());
        states.AddState("IsAtRestaurant", ScriptableObject.CreateInstance<RestaurantState>());
        states.AddState("IsAtClub", ScriptableObject.CreateInstance<ClubState>());
        states.AddState("IsAtFactory", ScriptableObject.CreateInstance<FactoryState>());
        animator.runtimeAnimatorController = states;
        root.AddComponent<AgentStateController>();
        root.AddComponent<Boid>();
        root.AddComponent<MeshRenderer>().sharedMaterial = Material("agent");
        root.AddComponent<SocialDistancing>();
        // The body collider's radius of 0.25 is smaller than the 0.3 of the raycast target child
        // built below.
        root.AddComponent<SphereCollider>().radius = 0.25f;

        GameObject infectionGO = Object("Infection", root);
        Infection infection = infectionGO.AddComponent<Infection>();
        infection.susceptibleMaterial = Material("susceptible");
        infection.infectedMaterial = Material("infected");
        infection.immuneMaterial = Material("immune");
        infection.quarantineMaterial = Material("quarantine");
        infection.severeCaseMaterial = Material("severeCase");
        infection.hospitalizedMaterial = Material("hospitalized");
        infection.vaccinatedMaterial = Material("vaccinated");
        infection.deathMaterial = Material("death");
        infectionGO.AddComponent<ReproductionNumber>();
        // As a trigger it reports overlaps without blocking movement; its radius is not set here.
        SphereCollider infectionSphere = infectionGO.AddComponent<SphereCollider>();
        infectionSphere.isTrigger = true;

        GameObject rayCastTarget = Object("RayCastTarget", root);
        // A separate child with its own tag and a collider radius of 0.3, larger than the 0.25 of
        // the body collider.
        rayCastTarget.tag = "AgentRayCast";
        rayCastTarget.AddComponent<SphereCollider>().radius = 0.3f;

        GameObject arrowGO = Object("ArrowIndicator", root);
        ArrowIndicator arrow = arrowGO.AddComponent<ArrowIndicator>();
        arrow.arrowMeshRenderer = arrowGO.AddComponent<MeshRenderer>();
        arrow.arrowMeshRenderer.sharedMaterial = Material("arrow");
        // The renderer starts disabled, so the arrow is hidden until something enables it.
        arrow.arrowMeshRenderer.enabled = false;
        GameObject professionGO = Object("ProfessionIndicator", root);
        ProfessionIndicator profession = professionGO.AddComponent<ProfessionIndicator>();
        profession.professionMeshRenderer = professionGO.AddComponent<MeshRenderer>();
        // Also hidden at first; the teacher, nurse and cashier materials are given below for it to
        // switch between.
        profession.professionMeshRenderer.enabled = false;
        profession.matTeacher = Material("teacher");
        profession.matNurse = Material("nurse");
        profession.matCashier = Material("cashier");
        return root;
    }

    private static SimulationLineChart BuildCharts(DataMonitoring monitoring, IngameCalendar calendar)
    {
        SimulationLineChart lineChart = Add<SimulationLineChart>("LineChart");
        lineChart.dataMonitoring = monitoring;
        lineChart.ingameCalendar = calendar;
        // Eleven toggles, indices 0 through 10: indices 0 to 8 start on, and 9 and 10 start off.
        // defaultState and isOn use the same test, so each toggle starts in its default state.
        for (int i = 0; i <= 10; i++)
        {
            Toggle toggle = Add<Toggle>("LineChartToggle" + i, lineChart.gameObject);
            LineChartToggle lineChartToggle = toggle.gameObject.AddComponent<LineChartToggle>();
            lineChartToggle.index = i;
            lineChartToggle.defaultState = i <= 8;
            lineChartToggle.lineChart = lineChart;
            // No listener is wired to the toggle here, so setting isOn triggers nothing.
            toggle.isOn = i <= 8;
        }
        Button export = Button("Export", lineChart.gameObject);
        export.onClick.AddListener(lineChart.WriteAllDataToCSV);

        SimulationPieChart pieChart = Add<SimulationPieChart>("PieChart");
        pieChart.dataMonitoring = monitoring;
        pieChart.ingameCalendar = calendar;
        ChartSwitchButton chartSwitch = Add<ChartSwitchButton>("ChartSwitchButton");
        chartSwitch.lineChartGO = lineChart.gameObject;
        chartSwitch.pieChartGO = pieChart.gameObject;
        Button("ChartSwitch", chartSwitch.gameObject).onClick.AddListener(chartSwitch.ToggleCharts);
        return lineChart;
    }

    private static EndWindow BuildControls(GameObject preSettings, CityAdministration city, SimulationLineChart lineChart, Camera cameraCity, Camera cameraStatistics)
    {
        // With no parent, the button sits at the top level. The first press resumes the simulation
        // and the next press pauses it. The controller singleton is looked up at click time rather
        // than captured when the scene is built.
        ToggleButton playPause = ToggleButton("PlayPause", null);
        playPause.gameObject.AddComponent<PlayPauseToggleController>();
        playPause.onPressedInStartState.AddListener(() => Singleton<SimulationController>.Instance().ResumeSimulation());
        playPause.onPressedInToggledState.AddListener(() => Singleton<SimulationController>.Instance().PauseSimulation());
        Button restart = Button("Restart", null);
        restart.onClick.AddListener(() => Singleton<SimulationController>.Instance().StartSimulation());

        SettingsMenu menu = Add<SettingsMenu>("SettingsMenu");
        // The panel starts inactive, so the menu stays closed until OpenSettingsMenu runs. Its
        // buttons are children and are hidden with it.
        menu.menuGO = Object("MenuPanel", menu.gameObject, false);
        menu.parameterSettingsGO = preSettings;
        Button("Menu", menu.gameObject).onClick.AddListener(menu.OpenSettingsMenu);
        Button("MenuClose", menu.menuGO).onClick.AddListener(menu.ResumeToSimulation);
        // Kept in a variable because the end window also holds it as its base-settings button.
        Button newSimulation = Button("NewSimulation", menu.menuGO);
        newSimulation.onClick.AddListener(menu.NewSimulation);
        Button("FullScreen", menu.menuGO).onClick.AddListener(menu.ToggleFullscreen);
        Button("Quit", menu.menuGO).onClick.AddListener(menu.QuitApplication);

        EndWindow endWindow = Add<EndWindow>("EndWindow");
        // Also built inactive. Program watches this panel's activeSelf to tell when the run has
        // ended.
        endWindow.endWindowGO = Object("EndWindowPanel", endWindow.gameObject, false);
        endWindow.contenText = Text("EndWindowText", endWindow.endWindowGO);
        endWindow.restartButton = restart;
        endWindow.baseSettingsButton = newSimulation;
        endWindow.playPauseToggleButton = playPause;
        Button("EndRestart", endWindow.endWindowGO).onClick.AddListener(endWindow.RestartEndWindowButton);
        Button("EndSettings", endWindow.endWindowGO).onClick.AddListener(endWindow.SettingsEndWindowButton);
        Button("EndContinue", endWindow.endWindowGO).onClick.AddListener(endWindow.ContinueEndWindowButton);

        MonitoringUIController ui = Add<MonitoringUIController>("MonitoringUI");
        // Reflection finds each public TextMeshProUGUI field and gives it a text object named
        // after the field. This is why Program's daily line shows field names next to their
        // values. Adding such a field to the controller adds it to that line with no change here.
        foreach (FieldInfo field in typeof(MonitoringUIController).GetFields().Where(f => f.FieldType == typeof(TextMeshProUGUI)))
        {
            field.SetValue(ui, Text(field.Name, ui.gameObject));
        }

        AgentInfoPanel infoPanel = Add<AgentInfoPanel>("AgentInfoPanel");
        // The content starts inactive, and the info text is its child, so both stay hidden until
        // the content is activated.
        infoPanel.agentInfoPanelGO = Object("AgentInfoPanelContent", infoPanel.gameObject, false);
        infoPanel.text = Text("AgentInfoText", infoPanel.agentInfoPanelGO);
        CameraAgent cameraAgent = Add<CameraAgent>("CameraAgent");
        cameraAgent.agentInfoPanel = infoPanel;
        cameraAgent.cameraPOV = Add<Camera>("CameraPOV");
        cameraAgent.cameraBirdsEye = Add<Camera>("CameraBirdsEye");
        // The POV camera sits 1.5 up and 3 behind; the birds-eye camera sits 15 straight up.
        cameraAgent.offsetPOV = new Vector3(0, 1.5f, -3);
        cameraAgent.offsetBirdsEye = new Vector3(0, 15, 0);
        Button("CameraSwitch", cameraAgent.gameObject).onClick.AddListener(cameraAgent.ToggleActiveAgentCamera);

        StatisticsPanel statistics = Add<StatisticsPanel>("StatisticsPanel");
        statistics.cameraCity = cameraCity;
        statistics.cameraStatistics = cameraStatistics;
        Toggle statisticsToggle = Add<Toggle>("Statistics");
        MonitoringPanelToggle panelToggle = statisticsToggle.gameObject.AddComponent<MonitoringPanelToggle>();
        panelToggle.defaultIcon = Add<Image>("StatisticsShownIcon", statisticsToggle.gameObject);
        panelToggle.toggledIcon = Add<Image>("StatisticsHiddenIcon", statisticsToggle.gameObject);
        panelToggle.statisticsPanel = statistics;

        ExpandableContentToggle expandable = Add<ExpandableContentToggle>("ExpandableContentToggle");
        expandable.toggle = Add<Toggle>("ExpandableContent", expandable.gameObject);
        // Starts collapsed. The expanded and collapsed objects are each put in a one-item list,
        // and both are active when built.
        expandable.toggle.isOn = false;
        expandable.contentGameObjects = new List<GameObject> { Object("ExpandedContent", expandable.gameObject) };
        expandable.invertedContentGameObjects = new List<GameObject> { Object("CollapsedContent", expandable.gameObject) };

        Button("CityIndicators", city.gameObject).onClick.AddListener(city.ToggleIndicators);
        MaterialManager materials = Add<MaterialManager>("MaterialManager");
        // Reads the city's children, so it must run after BuildCity. It yields the thirteen house
        // materials in hierarchy order.
        materials.materials = city.GetComponentsInChildren<House_Base>().Select(h => h.GetComponent<MeshRenderer>().sharedMaterial).ToList();
        Button("MaterialFade", materials.gameObject).onClick.AddListener(materials.ToggleMaterialOpacity);
        FadingObject fading = Add<FadingObject>("FadingObject");
        MeshRenderer fadingRenderer = fading.gameObject.AddComponent<MeshRenderer>();
        fadingRenderer.sharedMaterial = Material("fading");
        ((List<Renderer>)Get(fading, "renderers")).Add(fadingRenderer);
        // A top-level parent that only groups the two fade buttons.
        GameObject fadeButtons = Object("FadingButtons");
        Button("FadeOut", fadeButtons).onClick.AddListener(fading.Hide);
        Button("FadeIn", fadeButtons).onClick.AddListener(fading.Show);
        return endWindow;
    }

    private static GameObject BuildSettings(TimeScaleSlider timeScaleSlider, IngameCalendar calendar)
    {
        GameObject preSettings = Object("PreSettings");
        List<BaseSettingsPanel.PanelToggle> tabs = new List<BaseSettingsPanel.PanelToggle>();
        foreach (string tab in new[] { "TabVirus", "TabMeasures", "TabVaccination", "TabAutomation" })
        {
            // Each tab is a ToggleButton plus a content object, both direct children of
            // PreSettings, with the content named like TabVirusContent.
            tabs.Add(new BaseSettingsPanel.PanelToggle { toggle = ToggleButton(tab, preSettings), contentGO = Object(tab + "Content", preSettings) });
        }
        // Positions follow the name array: 0 is virus, 1 measures, 2 vaccination and 3 automation.
        GameObject virus = tabs[0].contentGO, measures = tabs[1].contentGO, vaccination = tabs[2].contentGO, automation = tabs[3].contentGO;

        // Default 1, within the same 0.1 to 50 range as the in-simulation slider, which keeps a
        // reference to this slider.
        timeScaleSlider.timeScaleSliderBaseSettings = NewSettingsSlider(SettingsSlider.Parameter.timeScale, virus, 1f, 0.1f, 50f, calendar);
        NewSettingsSlider(SettingsSlider.Parameter.infProbability, virus, 0.5f, 0f, 100f, calendar);
        // The distance slider is kept so the radius sprite below can be given it.
        Slider infDistance = NewSettingsSlider(SettingsSlider.Parameter.infDistance, virus, 1f, 0.1f, 5f, calendar).GetComponent<Slider>();
        NewSettingsSlider(SettingsSlider.Parameter.infectedAtStart, virus, 0.5f, 0f, 100f, calendar);
        InfectionRadiusSpriteIndicator radiusSprite = Add<InfectionRadiusSpriteIndicator>("InfectionRadiusSprite", virus);
        radiusSprite.gameObject.AddComponent<RectTransform>();
        radiusSprite.infectionRadiusSlider = infDistance;

        // A second default adds an Hours field. For example, Program's infDuration=3/12 types 3
        // into infDuration and 12 into infDurationHours. Only five fields get one: infDuration,
        // agentLifespan, startDelayVaxxDoses, dosesIncreaseTimeHours and timeDeltaVaccinations.
        InputField(SettingsInputFiled.Parameter.infDuration, virus, 20, 20);
        InputField(SettingsInputFiled.Parameter.timeDeltaInfecting, virus, 0.5f);
        InputField(SettingsInputFiled.Parameter.populationSize, virus, 100);
        InputField(SettingsInputFiled.Parameter.minInfected, virus, 1);
        InputField(SettingsInputFiled.Parameter.r0Update, virus, 24);
        InputField(SettingsInputFiled.Parameter.chartUpdateFrames, virus, 10);
        InputField(SettingsInputFiled.Parameter.quarantineOverlooked, measures, 5);
        InputField(SettingsInputFiled.Parameter.intensiveCareUnits, measures, 5);
        InputField(SettingsInputFiled.Parameter.agentLifespan, measures, 80, 0);
        InputField(SettingsInputFiled.Parameter.nrOfTeachers, measures, 0);
        InputField(SettingsInputFiled.Parameter.nrOfCashiers, measures, 0);
        InputField(SettingsInputFiled.Parameter.nrOfNurses, measures, 0);
        InputField(SettingsInputFiled.Parameter.level1Threshold, measures, 5);
        InputField(SettingsInputFiled.Parameter.level2Threshold, measures, 10);
        InputField(SettingsInputFiled.Parameter.level3Threshold, measures, 20);
        InputField(SettingsInputFiled.Parameter.probabilityAntiVaxxer, vaccination, 0);
        InputField(SettingsInputFiled.Parameter.dosesAtStart, vaccination, 10);
        InputField(SettingsInputFiled.Parameter.startDelayVaxxDoses, vaccination, 0, 0);
        InputField(SettingsInputFiled.Parameter.vaxxDosesIncreasePerHour, vaccination, 5);
        InputField(SettingsInputFiled.Parameter.dosesIncreaseTimeHours, vaccination, 0, 10);
        InputField(SettingsInputFiled.Parameter.vaccinationPerTimeFrame, vaccination, 2);
        InputField(SettingsInputFiled.Parameter.timeDeltaVaccinations, vaccination, 0, 2);
        InputField(SettingsInputFiled.Parameter.numberOfAutomaticSimRuns, automation, 2);
        // Twelve default risks, read by each age group's integer value, so that enum's values must
        // lie between 0 and 11.
        float[] risks = { 1f, 13f, 20f, 22f, 27f, 29f, 36f, 40f, 43f, 52f, 61f, 100f };
        foreach (SettingsInputFiled_AgeGroup.Parameter group in Enum.GetValues(typeof(SettingsInputFiled_AgeGroup.Parameter)))
        {
            TMP_InputField field = InputFieldObject(group.ToString(), measures);
            SettingsInputFiled_AgeGroup settings = field.gameObject.AddComponent<SettingsInputFiled_AgeGroup>();
            settings.parameter = group;
            settings.defaultValue = risks[(int)group];
            // Ending an edit calls RestoreDefaultValueIfEmpty; the typed text itself is not passed
            // on.
            field.onEndEdit.AddListener(text => settings.RestoreDefaultValueIfEmpty());
        }

        // Only useQuarantine starts on; the other seven toggles start off.
        NewSettingsToggle(SettingsToggle.Parameter.useQuarantine, measures, true);
        NewSettingsToggle(SettingsToggle.Parameter.useSocialDistancing, measures, false);
        NewSettingsToggle(SettingsToggle.Parameter.agentsCanDie, measures, false);
        NewSettingsToggle(SettingsToggle.Parameter.useSevereCases, measures, false);
        NewSettingsToggle(SettingsToggle.Parameter.useLockdowns, measures, false);
        NewSettingsToggle(SettingsToggle.Parameter.useVaccination, vaccination, false);
        NewSettingsToggle(SettingsToggle.Parameter.dosesAreLimited, vaccination, false);
        NewSettingsToggle(SettingsToggle.Parameter.useAutomation, automation, false);
        // No options or value are set here; Program's Apply sets the dropdown by index.
        Add<TMP_Dropdown>("vaccinationStrategy", vaccination).gameObject.AddComponent<DropDown>();

        // The reset component sits on its own child of PreSettings, and the button calls its
        // ResetAllParameters.
        Button("ResetParameters", preSettings).onClick.AddListener(Add<ResetParametersButton>("ResetParametersButton", preSettings).ResetAllParameters);
        ParameterInfo parameterInfo = Add<ParameterInfo>("ParameterInfo", preSettings);
        parameterInfo.infoPanelGO = Object("ParameterInfoPanel", parameterInfo.gameObject, false);
        parameterInfo.contentText = Text("ParameterInfoText", parameterInfo.infoPanelGO);
        Button("InfoClose", parameterInfo.infoPanelGO).onClick.AddListener(parameterInfo.CloseInfoPanel);
        // One info button per ParameterType value, named info_ plus the value. Because type is
        // declared inside the loop, each listener opens the panel for its own button's parameter.
        foreach (ParameterType.Parameter parameter in Enum.GetValues(typeof(ParameterType.Parameter)))
        {
            Button info = Button("info_" + parameter, parameterInfo.gameObject);
            ParameterType type = info.gameObject.AddComponent<ParameterType>();
            type.parameter = parameter;
            info.onClick.AddListener(() => parameterInfo.OpenParameterInfoPanel(type));
        }

        // The panel comes after its content, so every control is awake before the other tabs close.
        BaseSettingsPanel panel = Add<BaseSettingsPanel>("BaseSettingsPanel");
        panel.preSettingsGO = preSettings;
        panel.panelToggles = tabs;
        panel.defaultToggle = tabs[0].toggle;
        // Both events of each tab call the panel with that tab's toggle, so a press in either
        // state selects that tab. The foreach variable is fresh on each pass, so every listener
        // keeps its own tab.
        foreach (BaseSettingsPanel.PanelToggle tab in tabs)
        {
            tab.toggle.onPressedInStartState.AddListener(() => panel.DisableAllTogglesExceptGiven(tab.toggle));
            tab.toggle.onPressedInToggledState.AddListener(() => panel.DisableAllTogglesExceptGiven(tab.toggle));
        }
        // The only listener wired to the panel's StartSimulation; this is the button Program
        // clicks.
        Button("Start", preSettings).onClick.AddListener(panel.StartSimulation);
        return preSettings;
    }

    private static SettingsSlider NewSettingsSlider(SettingsSlider.Parameter parameter, GameObject parent, float defaultValue, float min, float max, IngameCalendar calendar)
    {
        // Named after the enum value, so a setting such as infProbability=10 from Program finds
        // this slider and sets its value.
        Slider slider = Slider(parameter.ToString(), parent, min, max);
        SettingsSlider settings = slider.gameObject.AddComponent<SettingsSlider>();
        settings.parameter = parameter;
        settings.defaultValue = defaultValue;
        settings.valueText = Text(parameter + "Text", slider.gameObject);
        settings.ingameCalendar = calendar;
        // The value is dropped; the listener only calls UpdateComponents.
        slider.onValueChanged.AddListener(value => settings.UpdateComponents());
        return settings;
    }

    private static void InputField(SettingsInputFiled.Parameter parameter, GameObject parent, float defaultValue, float? defaultHours = null)
    {
        TMP_InputField field = InputFieldObject(parameter.ToString(), parent);
        SettingsInputFiled settings = field.gameObject.AddComponent<SettingsInputFiled>();
        settings.parameter = parameter;
        settings.defaultValue = defaultValue;
        if (defaultHours.HasValue)
        {
            settings.defaultValueSecond = defaultHours.Value;
            // The Hours field is a child of the main field. Program reaches it through
            // inputFieldSecond, not by name.
            settings.inputFieldSecond = InputFieldObject(parameter + "Hours", field.gameObject);
            settings.inputFieldSecond.onEndEdit.AddListener(text => settings.RestoreDefaultValueIfEmpty());
        }
        // Each field gets exactly one end-edit listener; the main field's is wired after the
        // optional Hours field is set up.
        field.onEndEdit.AddListener(text => settings.RestoreDefaultValueIfEmpty());
    }

    private static TMP_InputField InputFieldObject(string name, GameObject parent)
    {
        TMP_InputField field = Add<TMP_InputField>(name, parent);
        // The placeholder is a child text named after the field with a Placeholder suffix.
        field.placeholder = Text(name + "Placeholder", field.gameObject);
        return field;
    }

    private static void NewSettingsToggle(SettingsToggle.Parameter parameter, GameObject parent, bool defaultValue)
    {
        Toggle toggle = Add<Toggle>(parameter.ToString(), parent);
        // isOn is set before the settings component and its listener exist, so applying the
        // default fires no ToggleAction.
        toggle.isOn = defaultValue;
        SettingsToggle settings = toggle.gameObject.AddComponent<SettingsToggle>();
        settings.parameter = parameter;
        settings.defaultValue = defaultValue;
        settings.value = Text(parameter + "Text", toggle.gameObject);
        toggle.onValueChanged.AddListener(isOn => settings.ToggleAction());
    }

    private static Slider Slider(string name, GameObject parent, float min, float max)
    {
        Slider slider = Add<Slider>(name, parent);
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    private static ToggleButton ToggleButton(string name, GameObject parent)
    {
        // Both icons are children of the button and start active. ToggleButton's flag starts
        // false, so the first click, routed through PressButton, raises the start-state event.
        Button button = Button(name, parent);
        ToggleButton toggleButton = button.gameObject.AddComponent<ToggleButton>();
        toggleButton.defaultIcon = Add<Image>(name + "StartIcon", button.gameObject);
        toggleButton.toggledIcon = Add<Image>(name + "ToggledIcon", button.gameObject);
        button.onClick.AddListener(toggleButton.PressButton);
        return toggleButton;
    }

    private static Button Button(string name, GameObject parent)
    {
        Button button = Add<Button>(name, parent);
        // Every button built here also gets a StandardButton, toggle buttons included.
        button.gameObject.AddComponent<StandardButton>();
        return button;
    }

    private static TextMeshProUGUI Text(string name, GameObject parent = null) => Add<TextMeshProUGUI>(name, parent);

    /// <summary>
    /// Each component gets its own new object named for it, never sharing an object with another
    /// component.
    /// </summary>
    private static T Add<T>(string name, GameObject parent = null) where T : Component => Object(name, parent).AddComponent<T>();

    /// <summary>
    /// A null parent leaves the object at the top level, and passing false keeps local values. When
    /// active is false the object is turned off; children made under it keep activeSelf true but
    /// stay hidden while it is inactive.
    /// </summary>
    private static GameObject Object(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent?.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A fresh material on each call, even when the name repeats.
    /// </summary>
    private static Material Material(string name) => new Material(shader) { name = name };

    /// <summary>
    /// Reads a private instance field declared on the object's runtime type. These flags do not
    /// find private fields declared on base classes, and an unknown name gives a null FieldInfo, so
    /// the call throws.
    /// </summary>
    private static object Get(object target, string field) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// Uses the same lookup, and so the same limits, to write the field.
    /// </summary>
    private static void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
