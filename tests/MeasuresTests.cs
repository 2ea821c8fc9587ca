/*
 * Checks the vaccination and lockdown measures. Vaccination tests start runs with vaccine
 * settings, then count vaccinated agents, the doses left in the VaccineParameters singleton and
 * the vaccineDoses label. Limited doses are given by nurses in the hospital, so the nurse count is
 * varied. The strategy test vaccinates chosen agents by hand and then calls
 * RequestAgentBasedOnStrategy directly. Lockdown tests set the prevalence, thresholds or active
 * stage on the Lockdowns singleton and read back the stage, which houses are open and which
 * activities remain, one test reaching a private method through reflection.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

public class MeasuresTests
{
    /// <summary>
    /// An agent is eligible for a dose when it is still susceptible, not yet vaccinated and not an
    /// anti-vaxxer. The strategy and ordering checks compare against this set.
    /// </summary>
    private static bool Eligible(Agent a) => a.infection.infectionState == Infection.InfectionState.susceptible && !a.infection.isVaccinated && !a.isAntiVaxxer;

    [Fact]
    public void UnlimitedVaccinationGivesANumberEveryIntervalSparingAntiVaxxers()
    {
        Sim.Load();
        // Strategy 0 with unlimited doses gives 3 doses per interval, with about half the agents
        // anti-vaxxers.
        Sim.Start("populationSize=20", "useVaccination=true", "probabilityAntiVaxxer=50", "vaccinationPerTimeFrame=3", "timeDeltaVaccinations=0/1", "vaccinationStrategy=0");
        Sim.Frames(70);
        // 70 frames cover one interval and 130 frames cover two, giving 3 and then 6 doses.
        Assert.Equal(3, DataMonitoring.totalNrVaccinated);
        Sim.Frames(60);

        List<Agent> vaccinated = AgentSpawner.spawnedAgents.Where(a => a.infection.isVaccinated).ToList();
        Assert.Equal(6, vaccinated.Count);
        Assert.Contains(AgentSpawner.spawnedAgents, a => a.isAntiVaxxer);
        Assert.All(vaccinated, a => Assert.False(a.isAntiVaxxer));
        // A vaccinated agent becomes immune and takes the vaccinated material.
        Assert.All(vaccinated, a => Assert.Equal(Infection.InfectionState.immune, a.infection.infectionState));
        Assert.All(vaccinated, a => Assert.Equal(a.infection.vaccinatedMaterial, a.meshRenderer.sharedMaterial));
        // Every vaccinated agent is at least as old, by age-group index, as any eligible agent
        // left, so strategy 0 goes from the highest index down.
        Assert.True(vaccinated.Min(a => a.ageGroup.index) >= AgentSpawner.spawnedAgents.Where(Eligible).Max(a => a.ageGroup.index));
        // Unlimited doses are shown as ∞.
        Assert.Equal("∞", Sim.Find<TextMeshProUGUI>("vaccineDoses").text);
    }

    [Fact]
    public void LimitedDosesAreGivenByNursesInTheHospital()
    {
        Sim.Load();
        Sim.Start("populationSize=20", "timeScale=1", "useVaccination=true", "dosesAreLimited=true", "nrOfNurses=3", "dosesAtStart=4", "vaxxDosesIncreasePerHour=0", "dosesIncreaseTimeHours=10/0", "useQuarantine=false");
        // Agents are recorded whenever they are seen vaccinated while inside the hospital, checked
        // on each frame of the wait.
        HashSet<Agent> vaccinatedInHospital = new HashSet<Agent>();

        bool done = Sim.Until(() =>
        {
            foreach (Agent agent in AgentSpawner.spawnedAgents.Where(a => a.infection.isVaccinated && a.active_HouseInside == a.house_Hospital))
            {
                vaccinatedInHospital.Add(agent);
            }
            // The wait ends once all 4 starting doses are used; with an increase of 0 per hour no
            // doses are added.
            return DataMonitoring.totalNrVaccinated == 4;
        }, 6000);
        // 300 more frames confirm that no extra dose is given and that no agent is left on the
        // way.
        Sim.Frames(300);

        Assert.True(done);
        Assert.Equal(4, DataMonitoring.totalNrVaccinated);
        // All four doses were given inside the hospital by the three nurses.
        Assert.Equal(4, vaccinatedInHospital.Count);
        Assert.Equal(0, Singleton<VaccineParameters>.Instance().vaccineDosesAvailable);
        Assert.Equal("0", Sim.Find<TextMeshProUGUI>("vaccineDoses").text);
        Assert.All(AgentSpawner.spawnedAgents, a => Assert.False(a.onTheWayToVaccination));
        Sim.NoErrors();
    }

    [Fact]
    public void OneDoseGoesToOneAgentAndACancelledTripUsesNone()
    {
        Sim.Load();
        Sim.Start("populationSize=20", "timeScale=1", "useVaccination=true", "dosesAreLimited=true", "nrOfNurses=6", "dosesAtStart=1", "startDelayVaxxDoses=0/5", "vaxxDosesIncreasePerHour=0", "dosesIncreaseTimeHours=10/0", "useQuarantine=false");
        VaccineParameters vaccine = Singleton<VaccineParameters>.Instance();
        // The hospital is reached through the first agent and cast to House_Hospital for its nurse
        // count.
        House_Hospital hospital = (House_Hospital)AgentSpawner.spawnedAgents[0].house_Hospital;
        Assert.True(Sim.Until(() => AgentSpawner.spawnedAgents.Any(a => a.onTheWayToVaccination), 1000));
        // There are six nurses, so a lack of free nurses does not hold the trip back.
        Assert.True(hospital.NursesAvailable() >= 1);

        // With one dose exactly one agent is sent, and clearing its flag cancels that trip.
        Agent cancelled = Assert.Single(AgentSpawner.spawnedAgents, a => a.onTheWayToVaccination);
        cancelled.onTheWayToVaccination = false;
        Sim.Frames(2);
        Assert.False(cancelled.infection.isVaccinated);
        // The cancelled trip neither vaccinates the agent nor uses up the dose.
        Assert.Equal(1, vaccine.vaccineDosesAvailable);

        // The dose is later given to one agent, and nothing more is given after it.
        Assert.True(Sim.Until(() => DataMonitoring.totalNrVaccinated == 1, 6000));
        Sim.Frames(300);
        Assert.Equal(1, DataMonitoring.totalNrVaccinated);
        Assert.Equal(0, vaccine.vaccineDosesAvailable);
    }

    [Fact]
    public void LimitedDosesWaitForFreeNurses()
    {
        Sim.Load();
        // With no nurses the 4 doses remain unused after 300 frames.
        Sim.Start("populationSize=20", "useVaccination=true", "dosesAreLimited=true", "nrOfNurses=0", "dosesAtStart=4");
        Sim.Frames(300);

        Assert.Equal(4, Singleton<VaccineParameters>.Instance().vaccineDosesAvailable);
        Assert.Equal(0, DataMonitoring.totalNrVaccinated);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    public void EachStrategyPicksItsNextAgentAmongTheEligible(int strategy)
    {
        Sim.Load();
        // 30% anti-vaxxers and 3 teachers leave eligible agents both with and without professions,
        // and the long interval keeps scheduled vaccination out of the single frame.
        Sim.Start("populationSize=30", "useVaccination=true", "probabilityAntiVaxxer=30", "nrOfTeachers=3", "timeDeltaVaccinations=10/0", "vaccinationStrategy=" + strategy);
        Sim.Frames(1);
        // The two oldest eligible agents and one professional are vaccinated by hand, so each
        // strategy must skip agents it would otherwise pick first.
        foreach (Agent agent in AgentSpawner.spawnedAgents.Where(Eligible).OrderByDescending(a => a.ageGroup.index).Take(2))
        {
            agent.infection.SetAgentVaccinated();
        }
        AgentSpawner.spawnedAgents.First(a => Eligible(a) && a.profession != Professions.Profession.None).infection.SetAgentVaccinated();
        List<Agent> eligible = AgentSpawner.spawnedAgents.Where(Eligible).ToList();

        // The pick must be one of the agents still eligible.
        Agent next = Singleton<VaccineParameters>.Instance().RequestAgentBasedOnStrategy();

        Assert.Contains(next, eligible);
        switch ((VaccineParameters.VaccinationStrategy)strategy)
        {
            case VaccineParameters.VaccinationStrategy.oldestFirst:
                Assert.Equal(eligible.Max(a => a.ageGroup.index), next.ageGroup.index);
                break;
            case VaccineParameters.VaccinationStrategy.youngestFirst:
                Assert.Equal(eligible.Min(a => a.ageGroup.index), next.ageGroup.index);
                break;
            case VaccineParameters.VaccinationStrategy.random:
                break;
            // Every strategy other than oldest, youngest and random must pick an agent with a
            // profession.
            default:
                Assert.NotEqual(Professions.Profession.None, next.profession);
                break;
        }
    }

    [Fact]
    public void LockdownStagesByPrevalenceCloseHousesAndNarrowTheActivities()
    {
        Sim.Load();
        // Thresholds of 1, 2 and 3 with at least 5 of 20 infected put prevalence at 25 % or more,
        // above all three, so Stage 3 is expected.
        Sim.Start("populationSize=20", "timeScale=1", "useLockdowns=true", "level1Threshold=1", "level2Threshold=2", "level3Threshold=3", "minInfected=5", "useQuarantine=false");
        Sim.Frames(400);
        HashSet<Activitys> chosen = new HashSet<Activitys>();
        // Over 600 frames, every activity any agent is on is collected.
        for (int i = 0; i < 600; i++)
        {
            Sim.Frames(1);
            chosen.UnionWith(AgentSpawner.spawnedAgents.Select(a => a.agentStateController.activeActivity));
        }

        Agent agent = AgentSpawner.spawnedAgents[0];
        Assert.Equal(Lockdowns.LockdownType.Stage3, Singleton<Lockdowns>.Instance().activeLockdownType);
        Assert.Equal("Stage 3", Sim.Find<TextMeshProUGUI>("lockdownStage").text);
        // Stage 3 closes the club, restaurant, store and school, while home and hospital stay
        // open.
        Assert.False(agent.house_Club.CheckIfOpen());
        Assert.False(agent.house_Restaurant.CheckIfOpen());
        Assert.False(agent.house_Store.CheckIfOpen());
        Assert.False(agent.house_School.CheckIfOpen());
        Assert.True(agent.house_Home.CheckIfOpen());
        Assert.True(agent.house_Hospital.CheckIfOpen());
        // Assert.Subset requires the collected activities to lie within home and supermarket.
        Assert.Subset(new HashSet<Activitys> { Activitys.home, Activitys.supermarket }, chosen);
    }

    [Fact]
    public void LockdownStageFollowsTheThresholds()
    {
        Sim.Load();
        Lockdowns lockdowns = Singleton<Lockdowns>.Instance();
        lockdowns.incidenceThresholdStage1 = 5;
        lockdowns.incidenceThresholdStage2 = 10;
        lockdowns.incidenceThresholdStage3 = 20;
        // Sets the prevalence that GetActiveLockdownType reads and returns the stage it chooses.
        Lockdowns.LockdownType At(float prevalence)
        {
            DataMonitoring.currentPrevalence = prevalence;
            return lockdowns.GetActiveLockdownType();
        }

        // A threshold counts as reached at equality. 4.9 gives no lockdown, 5 gives Stage 1, 12
        // lies between 10 and 20 for Stage 2, and 20 gives Stage 3.
        Assert.Equal(Lockdowns.LockdownType.noLockdown, At(4.9f));
        Assert.Equal(Lockdowns.LockdownType.Stage1, At(5f));
        Assert.Equal(Lockdowns.LockdownType.Stage2, At(12f));
        Assert.Equal(Lockdowns.LockdownType.Stage3, At(20f));
    }

    [Fact]
    public void EachLockdownStageDropsTheActivitiesClosedFirst()
    {
        Sim.Load();
        Sim.Start("populationSize=1");
        AgentStateController controller = AgentSpawner.spawnedAgents[0].agentStateController;
        // GetRandomActivity is private, so it is called through reflection.
        MethodInfo getRandomActivity = typeof(AgentStateController).GetMethod("GetRandomActivity", BindingFlags.Instance | BindingFlags.NonPublic);
        Lockdowns lockdowns = Singleton<Lockdowns>.Instance();
        lockdowns.useLockdowns = true;
        Activitys Highest(Lockdowns.LockdownType stage)
        {
            lockdowns.activeLockdownType = stage;
            // 300 draws make it near certain that the highest allowed activity appears, and Max
            // relies on the order of the Activitys enum.
            return Enumerable.Range(0, 300).Select(i => (Activitys)getRandomActivity.Invoke(controller, null)).Max();
        }

        // Each stage lowers the highest activity, from club to store, then school, then
        // supermarket.
        Assert.Equal(Activitys.club, Highest(Lockdowns.LockdownType.noLockdown));
        Assert.Equal(Activitys.store, Highest(Lockdowns.LockdownType.Stage1));
        Assert.Equal(Activitys.school, Highest(Lockdowns.LockdownType.Stage2));
        Assert.Equal(Activitys.supermarket, Highest(Lockdowns.LockdownType.Stage3));
    }
}
