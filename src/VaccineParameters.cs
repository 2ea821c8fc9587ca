/*
 * Picks which agent gets vaccinated next and paces vaccination with one of two timed loops. When a
 * simulation starts, every coroutine is stopped and the dose count is zeroed. If vaccination is
 * on, one loop is restarted: in limited mode DosesIncrease only grows vaccineDosesAvailable, and
 * in unlimited mode UnlimitedVaccination vaccinates agents itself. Agent choice goes through
 * RequestAgentBasedOnStrategy, which dispatches on the strategy from SetVaccinationStrategy to
 * age-ordered, random or profession-first searches over AgentSpawner's collections. Each search
 * returns null when no eligible agent is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VaccineParameters : Singleton<VaccineParameters>
{

    public bool useVaccine = false;

    public enum VaccinationStrategy { oldestFirst, youngestFirst, random, essentialOldest, essentialYoungest, essentialRandom}
    /// <summary>
    /// Set only through SetVaccinationStrategy; until then it holds the enum's first value,
    /// oldestFirst.
    /// </summary>
    VaccinationStrategy activeVaccinationStrategy;

    public float probabilityAntiVaxxer = 0.0f;
    public bool dosesAreLimited;
    public float startDelayVaxxDosesHours = 0; 

    //unlimited vaccine access
    public int unlimited_vaccinationsPerTimeFrame;
    public float unlimited_timeDeltaVaccinations; //hours

    //limited vaccine access  
    public int limited_vaccineDosesAvailableStart;
    public int limited_vaxxDosesIncreasePerHour;
    public float limited_dosesIncreaseTimeHours;
    public int vaccineDosesAvailable;

    /// <summary>
    /// Both enumerators are created in Start so the restart methods always have an instance to
    /// stop; an IEnumerator cannot be rewound, so each restart builds a new one.
    /// </summary>
    IEnumerator dosesIncreaseCoroutine;
    IEnumerator unlimitedVaccinationCoroutine;

    private void Start()
    {
        dosesIncreaseCoroutine = DosesIncrease();
        unlimitedVaccinationCoroutine = UnlimitedVaccination();
        SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
    }

    private void SimulationController_OnSimulationStarted()
    {
        // Stopping everything first means a new run never keeps the loop of the previous run, or
        // of the other mode, going alongside its own.
        StopAllCoroutines();
        vaccineDosesAvailable = 0;
        if (!useVaccine) return;
        if (dosesAreLimited)
        {
            RestartDosesIncreaseCoroutine();
        }
        else
        {
            RestartUnlimitedVaccinationCoroutine();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator UnlimitedVaccination()
    {
        // WaitForSeconds counts scaled game time, so both this delay and the interval below
        // stretch or shrink with Time.timeScale.
        yield return new WaitForSeconds(startDelayVaxxDosesHours);
        while (true)
        {
            yield return new WaitForSeconds(unlimited_timeDeltaVaccinations);
            // No dose count is checked here: up to unlimited_vaccinationsPerTimeFrame agents are
            // vaccinated each interval, and a null pick is skipped, so once nobody is eligible the
            // loop only waits.
            for (int j = 0; j < unlimited_vaccinationsPerTimeFrame; j++)
            {
                var agentForVaccination = RequestAgentBasedOnStrategy();
                if (agentForVaccination != null)
                {
                    agentForVaccination.infection.SetAgentVaccinated();
                }

            }

        }
    }

    /// <summary>
    /// Enum values outside the six cases match nothing and yield null.
    /// </summary>
    public Agent RequestAgentBasedOnStrategy()
    {
        Agent agentForVaccination = null;
        switch (activeVaccinationStrategy)
        {
            case VaccinationStrategy.oldestFirst:
                agentForVaccination = StrategyOldestFirst();
                break;
            case VaccinationStrategy.youngestFirst:
                agentForVaccination = StrategyYoungestFirst();
                break;
            case VaccinationStrategy.random:
                agentForVaccination = StrategyRandom();
                break;
            case VaccinationStrategy.essentialOldest:
                agentForVaccination = StrategyEssentialWorkersFirst(0);
                break;
            case VaccinationStrategy.essentialYoungest:
                agentForVaccination = StrategyEssentialWorkersFirst(1);
                break;
            case VaccinationStrategy.essentialRandom:
                agentForVaccination = StrategyEssentialWorkersFirst(2);
                break;
        }
        return agentForVaccination;
    }

    IEnumerator DosesIncrease()
    {
        yield return new WaitForSeconds(startDelayVaxxDosesHours);
        // The pool takes its start value only after the delay; until then it stays at the zero set
        // on simulation start, so AreVaccineDosesAvailable reports false in limited mode.
        vaccineDosesAvailable = limited_vaccineDosesAvailableStart;
        while (true)
        {
            // While the game is paused, the next interval only begins once time runs again.
            if (Time.timeScale == 0) yield return new WaitUntil(() => Time.timeScale != 0);
            yield return new WaitForSeconds(limited_dosesIncreaseTimeHours);
            // Example: a start of 100, an increase of 20 and an interval of 2 give 100 after the
            // delay, 120 two seconds later and 140 after four.
            vaccineDosesAvailable += limited_vaxxDosesIncreasePerHour;
        }
    }

    public void SetVaccinationStrategy(int strategy)
    {
        // The int is cast straight to the enum, so 0 to 5 follow its declaration order: 3 means
        // essentialOldest.
        activeVaccinationStrategy = (VaccinationStrategy)strategy;
    }

    Agent StrategyOldestFirst()
    {
        // Walks from the highest age-group key down to 0, taking the first eligible agent in list
        // order and skipping keys that are missing; Keys.Max throws on an empty dictionary, so at
        // least one age group must exist.
        int ageGroup = AgentSpawner.dictAgentsByAgeGroup.Keys.Max();
        while (true)
        {
            if (AgentSpawner.dictAgentsByAgeGroup.TryGetValue(ageGroup, out List<Agent> ageGroupList))
            {
                if (ageGroupList.Any())
                {
                    foreach (var agent in ageGroupList)
                    {
                        // Eligible means unvaccinated, susceptible and not an anti-vaxxer; agents
                        // already on their way to vaccination are skipped only in limited mode, so
                        // unlimited mode can return them.
                        if (agent.infection.isVaccinated == false && agent.infection.infectionState == Infection.InfectionState.susceptible && agent.isAntiVaxxer == false)
                        {
                            if (dosesAreLimited)
                            {
                                if (agent.onTheWayToVaccination) continue;
                                return agent;
                            }
                            else
                            {
                                return agent;
                            }

                        }
                    }
                }
            }
            if (ageGroup <= 0) break;
            ageGroup--;
        }
        return null;
    }

    Agent StrategyYoungestFirst()
    {
       
        // Mirrors StrategyOldestFirst upwards and stops after age group 11: with keys 2 to 11 it
        // checks 2, 3 and so on up to 11, then returns null. If the smallest key is above 11, only
        // that group is checked.
        int ageGroup = AgentSpawner.dictAgentsByAgeGroup.Keys.Min();
        while (true)
        {
            if (AgentSpawner.dictAgentsByAgeGroup.TryGetValue(ageGroup, out List<Agent> ageGroupList))
            {
                if (ageGroupList.Any())
                {
                    foreach (var agent in ageGroupList)
                    {
                        if (agent.infection.isVaccinated == false && agent.infection.infectionState == Infection.InfectionState.susceptible && agent.isAntiVaxxer == false)
                        {
                            if (dosesAreLimited)
                            {
                                if (agent.onTheWayToVaccination) continue;
                                return agent;
                            }
                            else
                            {
                                return agent;
                            }

                        }
                    }
                }
            }
            if (ageGroup >= 11) break;
            ageGroup++;
        }
        return null;
    }

    Agent StrategyEssentialWorkersFirst(int type)
    {
        // The first eligible agent with a profession wins, in spawn order and regardless of age;
        // type only orders the fallback search once no such agent is left.
        foreach (var agent in AgentSpawner.spawnedAgents)
        {
            if (agent.infection.infectionState == Infection.InfectionState.susceptible && agent.infection.isVaccinated == false && agent.isAntiVaxxer == false && agent.onTheWayToVaccination == false)
            {
                if (agent.profession != Professions.Profession.None)
                {
                    return agent;
                }
            }
        }

        Agent agentNoProfession = null;
        // Types 0, 1 and 2 map to oldest, youngest and random; any other value returns null.
        if (type == 0) agentNoProfession = StrategyOldestFirst();
        if (type == 1) agentNoProfession = StrategyYoungestFirst();
        if (type == 2) agentNoProfession = StrategyRandom();

            return agentNoProfession;
    }

    Agent StrategyRandom()
    {     
        // Starts at a random index and walks forward, wrapping to 0, so each agent is checked at
        // most once: with 5 agents and a start of 3 the order is 3, 4, 0, 1, 2. The integer Range
        // excludes its upper bound, and the list must hold at least one agent.
        int randomIndex = UnityEngine.Random.Range(0, AgentSpawner.spawnedAgents.Count);
        int indexChecked = randomIndex;
        do
        {
            var agent = AgentSpawner.spawnedAgents[indexChecked];
            if (agent.infection.isVaccinated == false && agent.infection.infectionState == Infection.InfectionState.susceptible && agent.isAntiVaxxer == false && agent.onTheWayToVaccination == false)
            {
                return agent;
            }
            indexChecked++;
            if (indexChecked == AgentSpawner.spawnedAgents.Count) indexChecked = 0;
        } while (indexChecked != randomIndex);
        return null; 
    }


    public bool AreVaccineDosesAvailable()
    {
        // Unlimited mode always reports doses; limited mode needs a positive count.
        if (dosesAreLimited == false) return true;
        if (vaccineDosesAvailable > 0) return true;
        else return false;
    }


    void RestartDosesIncreaseCoroutine()
    {
        StopCoroutine(dosesIncreaseCoroutine);
        dosesIncreaseCoroutine = DosesIncrease();
        StartCoroutine(dosesIncreaseCoroutine);
    }

    void RestartUnlimitedVaccinationCoroutine()
    {
        StopCoroutine(unlimitedVaccinationCoroutine);
        unlimitedVaccinationCoroutine = UnlimitedVaccination();
        StartCoroutine(unlimitedVaccinationCoroutine);
    }

}
