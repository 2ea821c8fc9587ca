/*
 * Runs a full short epidemic through to the end window, sampling on every frame what the agents,
 * the sun and the date show, then checks the end state and the summary text. A second test freezes
 * three agents in one house and moves them by hand to count contact samples.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class RunTests
{
    [Fact]
    public void ShortEpidemicRunsFromStartToTheEndWindow()
    {
        Sim.Load();
        Sim.Start("populationSize=30", "timeScale=3", "infProbability=100", "useQuarantine=false", "infDuration=2/0", "minInfected=5");
        Light sun = Sim.Find<Light>("Sun");
        HashSet<House_Base> visited = new HashSet<House_Base>();
        Dictionary<Agent, Vector3> insideAt = new Dictionary<Agent, Vector3>();
        bool wandered = false;
        float darkest = 1f;
        string firstDate = null;
        // Each frame records the first date text, the darkest sun intensity and every house an
        // agent is inside.
        bool ended = Sim.Until(() =>
        {
            firstDate ??= Sim.Find<TextMeshProUGUI>("DateTime").text;
            darkest = Mathf.Min(darkest, sun.intensity);
            foreach (Agent agent in AgentSpawner.spawnedAgents)
            {
                if (agent.isInsideHouse)
                {
                    visited.Add(agent.active_HouseInside);
                    // An agent wanders when it is still inside, has moved since the previous frame
                    // and stays within the house's renderer bounds. Leaving a house clears its
                    // last position.
                    wandered |= insideAt.TryGetValue(agent, out Vector3 before) && before != agent.transform.position && agent.active_HouseInside.meshRenderer.bounds.Contains(agent.transform.position);
                    insideAt[agent] = agent.transform.position;
                }
                else
                {
                    insideAt.Remove(agent);
                }
            }
            return Sim.EndWindowOpen;
        });

        Assert.True(ended);
        Assert.Equal(30, AgentSpawner.spawnedAgents.Count);
        Assert.Contains(visited, house => house is not House_Home);
        Assert.True(visited.Count(house => house is House_Home) > 1);
        Assert.True(wandered, "agents wander inside houses");
        // Five agents start infected, so a total above 6 means the virus spread.
        Assert.True(DataMonitoring.end_TotalNrOfInfections > 6, "some agents got infected");
        Assert.All(AgentSpawner.spawnedAgents, agent => Assert.NotEqual(Infection.InfectionState.infected, agent.infection.infectionState));
        // No one is still infected, and every agent that is not susceptible is immune.
        Assert.Equal(30 - DataMonitoring.totalNrOfSusceptible, DataMonitoring.totalNrOfImmune);
        // An intensity of 0 means night was reached, and the date text must have moved on.
        Assert.Equal(0f, darkest);
        Assert.NotEqual(firstDate, Sim.Find<TextMeshProUGUI>("DateTime").text);
        Assert.Equal(SimulationController.SimulationState.paused, Singleton<SimulationController>.Instance().simulationState);
        string[] summary = Sim.Find<TextMeshProUGUI>("EndWindowText").text.Split('\n');
        Assert.Equal(DataMonitoring.end_TotalDurationOfPandemicString, summary[0]);
        Assert.Matches(@"^\d+ days \d+ hours$", summary[0]);
        Assert.Equal(DataMonitoring.end_TotalNrOfInfections.ToString(), summary[1]);
        Assert.Equal(DataMonitoring.end_MaxNrOfSimultaneoslyInfected.ToString(), summary[3]);
        Sim.NoErrors();
    }

    [Fact]
    public void ContactsAreSampledOnceWhileAnyAgentStaysInTheSphere()
    {
        Sim.Load();
        Sim.Start("populationSize=3", "minInfected=1", "infProbability=0", "useQuarantine=false");
        Agent[] agents = AgentSpawner.spawnedAgents.ToArray();
        foreach (Agent agent in agents)
        {
            // Coroutines, navigation and steering are stopped so that only the test moves the
            // agents.
            agent.agentStateController.StopAllCoroutines();
            agent.navMeshAgent.enabled = false;
            agent.boid.enabled = false;
        }
        Sim.Frames(2);
        House_Base house = agents[0].house_Home;
        house.houseType.houseType.infProbabilityIncrease = 100f;
        for (int i = 0; i < agents.Length; i++)
        {
            agents[i].isInsideHouse = true;
            agents[i].active_HouseState = agents[i].active_HouseInside = house;
            // The agents stand 10 units apart inside the same house.
            agents[i].transform.position = new Vector3(100f + 10f * i, 0f, 100f);
        }
        Sim.Frames(2);
        ReproductionNumber contacts = agents[0].infection.reproductionNumber;
        // The counter is reset once the positions have settled.
        contacts.nrOfContactsInTimeFrameAll = 0;

        // Two agents join agent 0 at the same moment and count as one contact.
        agents[1].transform.position = agents[2].transform.position = agents[0].transform.position;
        Sim.Frames(2);
        Assert.Equal(1, contacts.nrOfContactsInTimeFrameAll);

        // Agent 2 leaves while agent 1 stays, and 62 more frames add two samples, for a total of
        // 3.
        agents[2].transform.position = new Vector3(200f, 0f, 100f);
        Sim.Frames(62);
        Assert.Equal(3, contacts.nrOfContactsInTimeFrameAll);
    }
}
