/*
 * Creates, recycles and removes agents, and keeps the shared static roster: the spawned list, a
 * per-age-group index and the remaining quotas of nurses, teachers and cashiers. When the
 * simulation starts, a coroutine first returns every existing agent to the object pool and resets
 * the quotas and counters. It then spawns the configured population, hands out professions and
 * sets activity time limits before flagging that all agents are spawned. DestroyAgent is static:
 * it frees the agent's ICU bed, gives its profession back to the quota, drops it from both
 * collections and returns it to the pool. It can also raise a private event that makes each
 * spawner spawn one susceptible replacement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class AgentSpawner : MonoBehaviour
{
    public GameObject agentPrefab;
    public CityAdministration cityAdministration;

    /// <summary>
    /// Number of agents still to be forced into the infected state at spawn, reset from the virus
    /// parameters on each start.
    /// </summary>
    private int remainingNrOfForceSpawnedAgents;
    /// <summary>
    /// Static quotas shared with the static DestroyAgent; each assignment lowers one, and each
    /// destroyed agent of that profession raises it again.
    /// </summary>
    private static int remainingNrOfTeachers;
    private static int remainingNrOfCashiers;
    private static int remainingNrOfNurses;

    public static List<Agent> spawnedAgents = new List<Agent>();
    /// <summary>
    /// Maps an age-group index to the agents currently in that group.
    /// </summary>
    public static Dictionary<int, List<Agent>> dictAgentsByAgeGroup = new Dictionary<int, List<Agent>>();
    public static bool allAgentsSpawned = false;
    [HideInInspector] public static bool professionsSet = false;

    private Professions professions;
    private AgeGroups ageGroups;

    public static event Action OnAgentSpawned;
    public static event Action OnAgentDestroyed;
    /// <summary>
    /// Private, so only DestroyAgent can request a replacement; every spawner that subscribed in
    /// Awake answers it.
    /// </summary>
    private static event Action OnAgentDestroyedSpawnNew;

    void Awake()
    {
        SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
        OnAgentDestroyedSpawnNew += AgentSpawner_OnAgentDestroyedSpawnNew;
        ageGroups = Singleton<AgeGroups>.Instance();
        professions = Singleton<Professions>.Instance(); 
    }

    private void AgentSpawner_OnAgentDestroyedSpawnNew()
    {
        SpawnNewSusceptibleAgent();
    }

    private void SimulationController_OnSimulationStarted()
    {
        // Stops a spawn coroutine still running on this spawner from an earlier start, so it
        // cannot continue alongside the new one.
        StopAllCoroutines();
        StartCoroutine(SpawnAgents());
    }

    IEnumerator SpawnAgents()
    {
        //Reset
        //-----------------------------
        foreach (Agent agent in FindObjectsOfType<Agent>())
        {
            // Passing false returns the agent to the pool without spawning a replacement during
            // the reset.
            DestroyAgent(agent, false);
        }

        spawnedAgents.Clear();
        dictAgentsByAgeGroup.Clear();
        professionsSet = false;
        remainingNrOfForceSpawnedAgents = Singleton<VirusParameters>.Instance().minNumberOfInfectedAgentsAtStart;
        remainingNrOfTeachers = professions.nrOfTeachers;
        remainingNrOfCashiers = professions.nrOfCashiers;
        remainingNrOfNurses = professions.nrOfNurses;
        //------------------------------

        for (int i = 0; i < Singleton<CityParameters>.Instance().populationSize; i++)
        {
            SpawnNewAgent();
        }

        // Professions are handed out only after the whole population exists, so they are spread
        // over random agents instead of going to the first ones spawned.
        SetAgentsProfessions(spawnedAgents);
        SetMaxTimesAtActivities(spawnedAgents);

        // allAgentsSpawned is raised only after waiting for the end of the frame in which the
        // population and professions were set up.
        yield return new WaitForEndOfFrame();

        allAgentsSpawned = true;
    }

    public void SpawnNewAgent()
    {
        GameObject newAgentGo = Singleton<ObjectPool>.Instance().Get();
        Agent newAgent = newAgentGo.GetComponent<Agent>();

        newAgent.ResetParameters();
        SetHouseReferences(newAgent); //Home needs to be set before infection
        SetAgentAgeGroup(newAgent);
        SetAgentAntiVaxxerBasedOnProbability(newAgent);

        newAgentGo.SetActive(true);
        // Warp runs after the object is active and needs house_Home to be set; it places the agent
        // at its home's entrance.
        newAgent.navMeshAgent.Warp(newAgent.house_Home.waypoint_Entrance.position);

        // Decided per agent in spawn order, so the forced infections fall on the first agents
        // spawned.
        if (GetsInfectedAtStart())
        {
            Infection infection = newAgent.infection;
            infection.SetAgentInfectionState(Infection.InfectionState.infected);
            infection.reproductionNumber.generation = 0;
        }
        else
        {
            newAgent.infection.SetAgentInfectionState(Infection.InfectionState.susceptible);
        }

        newAgent.agentStateController.RestartExecuteActivityCoroutine();
        spawnedAgents.Add(newAgent);
        OnAgentSpawned?.Invoke();
    }

    public void SpawnNewSusceptibleAgent()
    {
        GameObject newAgentGo = Singleton<ObjectPool>.Instance().Get();
        Agent newAgent = newAgentGo.GetComponent<Agent>();

        newAgent.ResetParameters();
        // Unlike the initial population, a replacement takes a profession at once, claiming any
        // quota the destroyed agent gave back.
        SetAgentProfession(newAgent);
        SetMaxTimesAtActivities(newAgent);
        SetHouseReferences(newAgent);
        SetAgentAgeGroup(newAgent);
        SetAgentAntiVaxxerBasedOnProbability(newAgent);
        newAgentGo.SetActive(true);
        newAgent.infection.SetAgentInfectionState(Infection.InfectionState.susceptible);
        newAgent.navMeshAgent.Warp(newAgent.house_Home.waypoint_Entrance.position);
        newAgent.agentStateController.RestartExecuteActivityCoroutine();
        spawnedAgents.Add(newAgent);
        OnAgentSpawned?.Invoke();
    }

    public static void DestroyAgent(Agent agentToDestroy, bool spawnNewAgent)
    {
        //Release ICU bed
        agentToDestroy.house_Hospital.ReleaseIntensiveCareUnit(agentToDestroy);

        //Release profession to be spawned
        UpdateRemainingProfessionsToBeSpawned(agentToDestroy);

        spawnedAgents.Remove(agentToDestroy);

        RemoveAgentFromDictAgentsByAgeGroup(agentToDestroy);

        Singleton<ObjectPool>.Instance().ReturnToPool(agentToDestroy.gameObject);


        // Raised after the profession quota was returned above, so the replacement's
        // SetAgentProfession can claim the freed slot.
        if (spawnNewAgent)
        {
            OnAgentDestroyedSpawnNew?.Invoke();
        }

        OnAgentDestroyed?.Invoke();
    }

    private static void UpdateRemainingProfessionsToBeSpawned(Agent agentToDestroy)
    {
        // Only these three professions have quotas, so destroying an agent with any other
        // profession changes no counter.
        switch (agentToDestroy.profession)
        {
            case Professions.Profession.Cashier:
                remainingNrOfCashiers++;
                break;
            case Professions.Profession.Teacher:
                remainingNrOfTeachers++;
                break;
            case Professions.Profession.Nurse:
                remainingNrOfNurses++;
                break;
        }
    }

    private void SetMaxTimesAtActivities(List<Agent> spawnedAgents)
    {
        foreach (Agent agent in spawnedAgents)
        {
            agent.agentStateController.SetMaxTimesAtActivitys();
        }
    }

    private void SetMaxTimesAtActivities(Agent spawnedAgent)
    {
        spawnedAgent.agentStateController.SetMaxTimesAtActivitys();
    }

    private void SetAgentsProfessions(List<Agent> spawnedAgents)
    {
        // Keeps assigning until all three quotas are used up, or stops early when every agent
        // already has a profession.
        while (remainingNrOfNurses + remainingNrOfTeachers + remainingNrOfCashiers > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, spawnedAgents.Count);
            if (!SetAgentProfessionRecursive(randomIndex, spawnedAgents.Count))
            {
                professionsSet = true;
                break;
            }
        }

        professionsSet = true;
    }

    /// <summary>
    /// Scans forward from the slot after index, wrapping to 0, and takes the first agent without a
    /// profession; the start slot is checked last. Example: with size 4 and index 2 it checks 3, 0,
    /// 1 and then 2. Returns false only when no agent is free.
    /// </summary>
    private bool SetAgentProfessionRecursive(int index, int size)
    {
        int firstIndexTried = index;

        while (true)
        {
            index++;
            if (index == size) index = 0;
            if (spawnedAgents[index].profession == Professions.Profession.None) break;
            if (index == firstIndexTried) return false; //all agents have a profession
        }

        SetAgentProfession(spawnedAgents[index]);

        return true;
    }

    /// <summary>
    /// Fills nurses first, then teachers, then cashiers; when all quotas are zero the agent keeps
    /// its current profession, which is None after a reset.
    /// </summary>
    private void SetAgentProfession(Agent agent)
    {
        if (remainingNrOfNurses > 0)
        {
            agent.SetProfession(Professions.Profession.Nurse);
            remainingNrOfNurses--;
        }
        else if (remainingNrOfTeachers > 0)
        {
            agent.SetProfession(Professions.Profession.Teacher);
            remainingNrOfTeachers--;
        }
        else if (remainingNrOfCashiers > 0)
        {
            agent.SetProfession(Professions.Profession.Cashier);
            remainingNrOfCashiers--;
        }
    }

    private void SetAgentAgeGroup(Agent agent)
    {
        AgeGroups.AgeGroup ageGroup = ageGroups.GetAgeGroupByDemographicProbability();
        agent.ageGroup = ageGroup;

        // The list for an age group is created with its first agent and is kept afterwards, even
        // when it becomes empty.
        if (dictAgentsByAgeGroup.TryGetValue(ageGroup.index, out List<Agent> listOfAgents))
        {
            listOfAgents.Add(agent);
        }
        else
        {
            List<Agent> agentList = new List<Agent>();
            agentList.Add(agent);
            dictAgentsByAgeGroup.Add(ageGroup.index, agentList);
        }
    }

    private void SetAgentAntiVaxxerBasedOnProbability(Agent agent)
    {
        if(!Singleton<VaccineParameters>.Instance().useVaccine)
        {
            agent.isAntiVaxxer = false;
            return;
        }

        // Range(0, 100) yields 0 to 99, so the parameter acts as a percentage: a value of 30 makes
        // 30 of the 100 possible draws count as anti-vaxxer.
        int rand = UnityEngine.Random.Range(0, 100);
        if (rand < Singleton<VaccineParameters>.Instance().probabilityAntiVaxxer)
        {
            agent.isAntiVaxxer = true;
        }else
        {
            agent.isAntiVaxxer = false;
        }
    }

    private static void RemoveAgentFromDictAgentsByAgeGroup(Agent agentToDestroy)
    {
        if(dictAgentsByAgeGroup.TryGetValue(agentToDestroy.ageGroup.index, out List<Agent> listOfAgent))
        {
            listOfAgent.Remove(agentToDestroy);
        }
    }

    public bool GetsInfectedAtStart()
    {
        // The first minNumberOfInfectedAgentsAtStart calls return true regardless of chance.
        if (remainingNrOfForceSpawnedAgents > 0)
        {
            remainingNrOfForceSpawnedAgents--;
            return true;
        }

        float probability = Singleton<VirusParameters>.Instance().percentageOfInfectedAgentsAtStart;
        // Example: at 5 percent, draws 0 to 4 infect, which is 5 of the 100 possible values.
        int rand = UnityEngine.Random.Range(0, 100);

        if (rand < probability)
            return true;

        return false;
    }

    private void SetHouseReferences(Agent agent)
    {
        // Each reference is drawn independently and uniformly, so two agents sharing a home need
        // not share a school or any other building.
        agent.house_Home = cityAdministration.GetRandomHome();
        agent.house_Hospital = cityAdministration.GetRandomHospital();
        agent.house_School = cityAdministration.GetRandomSchool();
        agent.house_Supermarket = cityAdministration.GetRandomSupermarktet();
        agent.house_Store = cityAdministration.GetRandomStore();
        agent.house_Club = cityAdministration.GetRandomClub();
        agent.house_Restaurant = cityAdministration.GetRandomRestaurant();
    }

    private void OnDisable()
    {
        SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
    }

    private void OnDestroy()
    {
        OnAgentDestroyedSpawnNew -= AgentSpawner_OnAgentDestroyedSpawnNew;
    }
}
