/*
 * Runs short simulations to check severe cases, intensive care, deaths and replacement agents.
 * Severe cases may fill only as many units as configured, severe cases without a unit die and are
 * replaced so the population keeps its size, and agents past their lifespan give way to
 * susceptible newcomers. Settings go to Sim.Start as key=value strings and Sim.Until steps frames
 * until its condition holds or its frame limit runs out.
 */
using UnityEngine;
using Xunit;

public class CareTests
{
    /// <summary>
    /// Each of the twelve keys one to twelve is set to 100 so that, as the assertions expect, every
    /// infection becomes a severe case.
    /// </summary>
    private static readonly string[] AllSevere = { "one=100", "two=100", "three=100", "four=100", "five=100", "six=100", "seven=100", "eight=100", "nine=100", "ten=100", "eleven=100", "twelve=100" };

    [Fact]
    public void SevereCasesTakeTheLimitedIntensiveCareBeds()
    {
        Sim.Load();
        Sim.Start(AllSevere.Concat(new[] { "populationSize=20", "timeScale=2", "useSevereCases=true", "intensiveCareUnits=2", "minInfected=6", "useQuarantine=false" }).ToArray());
        House_Hospital hospital = AgentSpawner.spawnedAgents[0].house_Hospital;
        bool full = Sim.Until(() =>
        {
            // Checked on every frame, not just at the end: at no point may more than the two
            // configured units be occupied.
            Assert.True(hospital.agentsInIntensiveCare.Count <= 2);
            return hospital.agentsInIntensiveCare.Count == 2 && hospital.agentsInIntensiveCare.All(a => a.active_HouseInside == hospital);
        }, 2000);

        Assert.True(full);
        Assert.True(DataMonitoring.overallNrSevereCases >= 6);
        Assert.All(hospital.agentsInIntensiveCare, a => Assert.True(a.infection.occupiesIntensiveCareUnit && a.infection.severeDiseaseCase));
        // Only the two agents holding units count as hospitalised, although at least six severe
        // cases occur.
        Assert.Equal(2, DataMonitoring.totalNrHospitalized);
        Sim.NoErrors();
    }

    [Fact]
    public void SevereCasesOutsideTheHospitalDieAndAreReplaced()
    {
        Sim.Load();
        Sim.Start(AllSevere.Concat(new[] { "populationSize=20", "timeScale=3", "useSevereCases=true", "agentsCanDie=true", "intensiveCareUnits=0", "minInfected=4", "infDuration=0/6", "useQuarantine=false" }).ToArray());
        List<Agent> infected = AgentSpawner.spawnedAgents.Take(4).ToList();

        // With no intensive care units the severe cases are expected to die; the short infDuration
        // setting lets four deaths come within 3000 frames.
        Assert.True(Sim.Until(() => DataMonitoring.totalNrDeaths >= 4, 3000));
        // The population stays at 20 and none of the first four agents, the ones the test treats
        // as infected, remains: each dead agent is replaced by a new one.
        Assert.Equal(20, AgentSpawner.spawnedAgents.Count);
        Assert.All(infected, a => Assert.DoesNotContain(a, AgentSpawner.spawnedAgents));
        Assert.Equal(20, DataMonitoring.totalNrOfAgents);
    }

    [Fact]
    public void AgentsDieAtTheEndOfTheirLifespanAndSusceptibleOnesTakeTheirPlace()
    {
        Sim.Load();
        Sim.Start("populationSize=10", "timeScale=3", "agentsCanDie=true", "agentLifespan=0/3", "infectedAtStart=0", "minInfected=3");
        List<Agent> firstGeneration = AgentSpawner.spawnedAgents.ToList();

        Sim.Until(() => Sim.EndWindowOpen, 1000);

        List<Agent> replacements = AgentSpawner.spawnedAgents.Except(firstGeneration).ToList();
        Assert.True(replacements.Count >= 3);
        Assert.Equal(10, AgentSpawner.spawnedAgents.Count);
        Assert.All(replacements, a => Assert.Equal(Infection.InfectionState.susceptible, a.infection.infectionState));
        // Replacements are expected to appear at hour 1 or 2, none at hour 0 and none later, given
        // the short agentLifespan setting.
        Assert.All(replacements, a => Assert.True(a.hourSpawned > 0 && a.hourSpawned <= 2));
    }
}
