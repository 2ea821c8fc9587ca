/*
 * Checks how agents get professions and move around: workers reaching open workplaces, the order
 * in which professions are filled and refilled, quarantine of infected agents, and social
 * distancing. Tests start runs through Sim and read agent fields and parameter singletons. One
 * quarantine test calls QuarantineParameters directly.
 */
using UnityEngine;
using Xunit;

public class PopulationTests
{
    /// <summary>
    /// Returns the agents that currently hold the given profession.
    /// </summary>
    private static List<Agent> With(Professions.Profession profession) => AgentSpawner.spawnedAgents.Where(a => a.profession == profession).ToList();

    [Fact]
    public void ProfessionalsGoToWorkWhileTheirWorkplaceIsOpen()
    {
        Sim.Load();
        Sim.Start("populationSize=20", "timeScale=1", "nrOfNurses=2", "nrOfTeachers=2", "nrOfCashiers=2", "useQuarantine=false");
        Dictionary<Agent, House_Base> workplaces = new Dictionary<Agent, House_Base>();
        bool allArrived = Sim.Until(() =>
        {
            // An agent counts as at work when it is inside a house whose availableEmployees
            // includes it, and that house must be open at that moment.
            foreach (Agent agent in AgentSpawner.spawnedAgents.Where(a => a.active_HouseInside && a.active_HouseInside.availableEmployees.Contains(a)))
            {
                Assert.True(agent.active_HouseInside.CheckIfOpen());
                workplaces[agent] = agent.active_HouseInside;
            }
            // The wait ends once each of the 2 nurses, 2 teachers and 2 cashiers has been seen at
            // work.
            return workplaces.Count == 6;
        }, 6000);

        Assert.True(allArrived, workplaces.Count + " of 6 reached work");
        Assert.Equal(2, With(Professions.Profession.Nurse).Count);
        Assert.Equal(2, With(Professions.Profession.Teacher).Count);
        Assert.Equal(2, With(Professions.Profession.Cashier).Count);
        // Nurses work in the hospital, teachers in the school and cashiers in the supermarket.
        Assert.All(workplaces, pair => Assert.IsType(pair.Key.profession switch
        {
            Professions.Profession.Nurse => typeof(House_Hospital),
            Professions.Profession.Teacher => typeof(House_School),
            _ => typeof(House_Supermarket)
        }, pair.Value));
        Sim.NoErrors();
    }

    [Fact]
    public void ProfessionsAreFilledNursesFirstAndFreedOnDeath()
    {
        Sim.Load();
        // There are six posts for three agents. Nurses are filled first, which gives 2 nurses, 1
        // teacher and no cashiers.
        Sim.Start("populationSize=3", "nrOfNurses=2", "nrOfTeachers=2", "nrOfCashiers=2");
        Sim.Frames(1);
        Assert.Equal(2, With(Professions.Profession.Nurse).Count);
        Assert.Single(With(Professions.Profession.Teacher));
        Assert.Empty(With(Professions.Profession.Cashier));

        // After the teacher is destroyed the population stays at 3 and a teacher is present again,
        // so the freed post is refilled.
        AgentSpawner.DestroyAgent(With(Professions.Profession.Teacher)[0], true);

        Assert.Equal(3, AgentSpawner.spawnedAgents.Count);
        Assert.Equal(2, With(Professions.Profession.Nurse).Count);
        Assert.Single(With(Professions.Profession.Teacher));
    }

    [Fact]
    public void InfectedAgentsAreSentHomeToQuarantineAfterTheDelay()
    {
        Sim.Load();
        // minInfected gives 3 infected agents, and with quarantineOverlooked=0 none of them is
        // overlooked.
        Sim.Start("populationSize=20", "timeScale=2", "minInfected=3", "infectedAtStart=0", "quarantineOverlooked=0");
        List<Agent> infected = AgentSpawner.spawnedAgents.Where(a => a.infection.infectionState == Infection.InfectionState.infected).ToList();
        // No one is in quarantine at 80 frames and all three are by 100, so the delay falls in
        // between.
        Sim.Frames(80);
        Assert.All(infected, a => Assert.False(a.infection.isInQuarantine));

        Sim.Frames(20);

        Assert.Equal(3, infected.Count);
        Assert.All(infected, a => Assert.True(a.infection.isInQuarantine));
        // Quarantined agents are sent home and shown with the quarantine material.
        Assert.All(infected, a => Assert.Equal(a.house_Home, a.active_HouseState));
        Assert.All(infected, a => Assert.Equal(a.infection.quarantineMaterial, a.meshRenderer.sharedMaterial));
        Assert.Equal(3, DataMonitoring.totalNrOfQuarantined);
    }

    [Fact]
    public void QuarantineSendsAllAtZeroOverlookedAndNoneAtHundred()
    {
        Sim.Load();
        QuarantineParameters quarantine = Singleton<QuarantineParameters>.Instance();
        quarantine.probabilityOverlooked = 0;
        // 50 tries each: probability 0 always sends, 100 never does, and with quarantine off
        // nothing is sent.
        Assert.All(Enumerable.Range(0, 50), i => Assert.True(quarantine.TrySendingToQuarantine()));
        quarantine.probabilityOverlooked = 100;
        Assert.All(Enumerable.Range(0, 50), i => Assert.False(quarantine.TrySendingToQuarantine()));
        quarantine.probabilityOverlooked = 0;
        quarantine.useQuarantine = false;
        Assert.False(quarantine.TrySendingToQuarantine());
    }

    [Fact]
    public void SocialDistancingGrowsTheRadiusAndKeepsAgentsApartInsideHouses()
    {
        Sim.Load();
        SteeringConfig steering = Singleton<SteeringConfig>.Instance();
        steering.wanderRadius = 0f;
        Sim.Start("populationSize=10", "useSocialDistancing=true");
        // Social distancing widens the nav mesh agent radius to 1.1; turning it off restores 0.5.
        Assert.All(AgentSpawner.spawnedAgents, a => Assert.Equal(1.1f, a.navMeshAgent.radius, 3));
        Assert.True(Sim.Until(() => AgentSpawner.spawnedAgents.Count(a => a.isInsideHouse) >= 2));
        Agent[] pair = AgentSpawner.spawnedAgents.Where(a => a.isInsideHouse).Take(2).ToArray();
        foreach (Agent agent in pair)
        {
            // The pair is held at its activity with 100 left and placed 0.1 apart at the same
            // house centre.
            agent.agentStateController.timeLeftAtActivity = 100f;
            agent.active_HouseState = agent.active_HouseInside = pair[0].active_HouseInside;
            agent.boid.position = agent.transform.position = pair[0].active_HouseInside.waypoint_Center.position + new Vector3(agent == pair[0] ? 0 : 0.1f, 0.43f, 0);
        }

        Sim.Frames(10);

        // After 10 frames the two agents must be more than 0.2 apart.
        Assert.True(Vector3.Distance(pair[0].transform.position, pair[1].transform.position) > 0.2f);
        Program.Apply("useSocialDistancing", "false");
        Assert.All(AgentSpawner.spawnedAgents, a => Assert.Equal(0.5f, a.navMeshAgent.radius));
    }
}
