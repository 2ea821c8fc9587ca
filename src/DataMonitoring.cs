/*
 * Collects the simulation's statistics in static fields that other code reads. It listens to
 * simulation start, the update loop, the hourly calendar tick, agent spawn and destroy events, and
 * new infections. On each start it clears its data and runs two coroutines. One re-estimates the
 * basic reproduction number from agents' contact counts, and the other derives the effective
 * number from it and the susceptible share. Each update recounts agents by infection state and
 * flags, tracks the peak of infected agents, and ends the pandemic once, when no agent is
 * infected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class DataMonitoring : MonoBehaviour
{
    #region FIELDS
    [Header("Agent Counts")]
    public static int totalNrOfAgents;
    public static int totalNrOfSusceptible;
    public static int totalNrOfInfected;
    public static int totalNrOfImmune;
    public static int totalNrOfQuarantined;
    public static int totalNrDeaths;
    public static int totalNrHospitalized;
    public static int totalNrSevereCases;
    public static int totalNrVaccinated;

    public static int overallNrSevereCases;
    public static int overallNrQuarantined;


    [Header("End Data")]
    public static TimeSpan end_TotalDurationOfPandemic;
    public static string end_TotalDurationOfPandemicString;
    public static int end_TotalNrOfInfections;
    /// <summary>
    /// Peak of simultaneously infected agents; only UpdateBasicStatistics raises it.
    /// </summary>
    public static int end_MaxNrOfSimultaneoslyInfected;
    public bool pandemicHasEnded = false;

    [Header("Reproduction Number")]
    public static float basicReproductionNumber;
    public static float effectiveReproductionNumber;
    public static float averageNrOfContactsInOneHour;


    [Header("Lockdown Data")]
    public static Lockdowns.LockdownType lockdownType;
    public static string lockdownTypeString;
    public static float currentPrevalence;


    [Header("Infection Locations")]
    public static int nrLocationHome;
    public static int nrLocationStore;
    public static int nrLocationSupermarket;
    public static int nrLocationSchool;
    public static int nrLocationClub;
    public static int nrLocationRestaurant;
    public static int nrLocationOutside;


    private IngameCalendar ingameCalendar;
    /// <summary>
    /// Contact averages gathered over the whole run. The list is replaced on each start and
    /// otherwise only grows, so the estimate averages all samples taken so far.
    /// </summary>
    public List<float> averageNrOfContactsInTimeFrameValues = new List<float>();
    /// <summary>
    /// Counts consecutive estimates that differed from the previous one by less than 0.001.
    /// </summary>
    private int timesNoSubstantialChangeInRNaught;
    #endregion

    public static event Action OnPandemicEnded;
    public static event Action OnNewInfectionLocation;

    private void Awake()
    {
        ingameCalendar = GetComponent<IngameCalendar>();
        SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
        SimulationUpdateLoop.SimulationUpdateCalled += SimulationUpdateLoop_SimulationUpdateCalled;
        AgentSpawner.OnAgentSpawned += UpdateTotalNrOfAgents;
        AgentSpawner.OnAgentDestroyed += UpdateTotalNrOfAgents;
        IngameCalendar.OnOneHourPassed += IngameCalendar_OnOneHourPassed;
        Infection.OnNewInfection += IncreaseTotalNrOfInfections;
        // Two handlers on the same event: one counts every infection, and the other tallies where
        // it happened.
        Infection.OnNewInfection += Infection_OnNewInfection;
    }

    private void IncreaseTotalNrOfInfections(House_Base location)
    {
        end_TotalNrOfInfections++;
    }

    private void Infection_OnNewInfection(House_Base location)
    {
        AddNewInfectionLocation(location);
    }

    private void AddNewInfectionLocation(House_Base location)
    {
        // A null location is counted as an infection outside any house.
        if (location == null)
        {
            nrLocationOutside++;
            OnNewInfectionLocation?.Invoke();
            return;
        }
        // Compares exact runtime types, so hospitals, factories and any subclass of these types
        // add to no counter, though the event below still fires.
        Type objectType = location.GetType();

        if (objectType == typeof(House_Home))
        {
            nrLocationHome++;
        } 
        else if (objectType == typeof(House_Store))
        {
            nrLocationStore++;
        } 
        else if (objectType == typeof(House_Supermarket))
        {
            nrLocationSupermarket++;
        }
        else if (objectType == typeof(House_Club))
        {
            nrLocationClub++;
        }
        else if (objectType == typeof(House_School))
        {
            nrLocationSchool++;
        }
        else if (objectType == typeof(House_Restaurant))
        {
            nrLocationRestaurant++;
        }

        OnNewInfectionLocation?.Invoke();
    }

    private void SimulationController_OnSimulationStarted()
    {
        ResetData();
        // ResetData has already stopped the earlier coroutines, so each start runs one of each on
        // this component.
        StartCoroutine(UpdateBasicReproductionNumber());
        StartCoroutine(UpdateEffectiveReproductionNumber());
    }

    private void UpdateTotalNrOfAgents()
    {
        totalNrOfAgents = AgentSpawner.spawnedAgents.Count;
    }

    #region BASIC REPRODUCTION NUMBER AND EFFECTIVE REPRODUCTION NUMBER
    private IEnumerator UpdateBasicReproductionNumber()
    {
        // Runs until 504 in-game hours have passed, then stops each agent's contact counting.
        while(IngameCalendar.hoursPassedSinceStart < 504)
        {
            if (Singleton<SimulationController>.Instance().simulationState == SimulationController.SimulationState.paused)
            {
                yield return null;
            }


            // Waits as many seconds as the time frame has hours, plus a small margin.
            yield return new WaitForSeconds(Singleton<VirusParameters>.Instance().reproductionNumberTimeFrameHours + 0.0001f);

            foreach (Agent agent in AgentSpawner.spawnedAgents)
            {
                float averageNumberOfContactsInTimeFrame = agent.infection.reproductionNumber.averageNumberOfContactsInTimeFrame;
                if (averageNumberOfContactsInTimeFrame != -1) //not yet initialized
                {
                    averageNrOfContactsInTimeFrameValues.Add(averageNumberOfContactsInTimeFrame);
                }
            }
            float average = -1f;
            // With no samples the average stays -1, so the hourly rate and the estimate come out
            // negative.
            if (averageNrOfContactsInTimeFrameValues.Count > 0)
            {
                average = averageNrOfContactsInTimeFrameValues.Average();
            }

            averageNrOfContactsInOneHour = average / Singleton<VirusParameters>.Instance().reproductionNumberTimeFrameHours;

            // Example: an average of 6 contacts in a 3-hour frame gives 2 per hour; with a 5
            // percent infection probability and 10 infected hours, R0 = 2 × 0.05 × 10 × 2 = 2.
            float basicReproductionNumberToBe = averageNrOfContactsInOneHour *
                (Singleton<VirusParameters>.Instance().infectionProbability*0.01f) *
                Singleton<VirusParameters>.Instance().infectionDurationHours* 2f;

            if (Mathf.Abs(basicReproductionNumberToBe - basicReproductionNumber) < 0.001f)
            {
                timesNoSubstantialChangeInRNaught++;
            }
            else
            {
                timesNoSubstantialChangeInRNaught = 0;
            }

            basicReproductionNumber = basicReproductionNumberToBe;

            yield return null;
        }

        foreach (Agent agent in AgentSpawner.spawnedAgents)
        {
            agent.infection.reproductionNumber.StopUpdateContactsInTimeFrameCoroutine();
        }

        yield return null;
    }

    private IEnumerator UpdateEffectiveReproductionNumber()
    {
        while (true)
        {
            if (Singleton<SimulationController>.Instance().simulationState == SimulationController.SimulationState.paused)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);

            // Example: an R0 of 2 with 60 of 100 agents susceptible gives 2 × 0.6 = 1.2,
            // recomputed every half second.
            float r0 = basicReproductionNumber;
            float susceptible = totalNrOfSusceptible;
            float agents = totalNrOfAgents;
            float part = susceptible/agents;
            effectiveReproductionNumber = r0 * part;

            yield return null;
        }
    }

    private void IngameCalendar_OnOneHourPassed()
    {
        float sum = 0f;
        int countInfected = 0;
        float currentRNoughtCalculated;

        foreach(Agent agent in AgentSpawner.spawnedAgents)
        {
            // Every agent that is not susceptible counts here, immune ones included.
            if(agent.infection.infectionState != Infection.InfectionState.susceptible)
            {
                // Scales the infections an agent has caused so far up to its whole infected
                // period: 2 caused, a 10-hour duration and 6 hours remaining give 2 × 10 / 4 = 5.
                currentRNoughtCalculated = (agent.infection.reproductionNumber.nrOfInfectionsCausedByThisAgent * Singleton<VirusParameters>.Instance().infectionDurationHours) / 
                    (Singleton<VirusParameters>.Instance().infectionDurationHours - agent.infection.remainingInfectedTimeUnscaled);
                sum += currentRNoughtCalculated;
                countInfected++;
            }
        }

        if (countInfected > 0)
        {
            float averageR = sum / countInfected;
            // Divides out the susceptible share: an average of 1.2 with 60 of 100 agents
            // susceptible gives 2; the value is only logged.
            float calculatedR0 = averageR * totalNrOfAgents / totalNrOfSusceptible;
            
            Debug.Log("R: " + averageR + "       ||          R0: " + calculatedR0);
        }
    }
    #endregion

    #region BASIC STATISTICS
    private void SimulationUpdateLoop_SimulationUpdateCalled()
    {
        // Skips updates while the population is still being spawned or the simulation is not
        // running.
        if (!AgentSpawner.allAgentsSpawned || Singleton<SimulationController>.Instance().simulationState != SimulationController.SimulationState.running) return;


        UpdateBasicStatistics();
        CheckForEndOfPandemic();
    }

    private void UpdateBasicStatistics()
    {
        // Counts are rebuilt from zero on each update rather than adjusted per event.
        totalNrOfSusceptible = 0;
        totalNrOfInfected = 0;
        totalNrOfImmune = 0;
        totalNrOfQuarantined = 0;
        totalNrHospitalized = 0;
        totalNrSevereCases = 0;
        totalNrVaccinated = 0;

        foreach (Agent agent in AgentSpawner.spawnedAgents)
        {
            // Only these three states are counted here; quarantine, severity, ICU use and
            // vaccination below are independent flags, so one agent can add to several totals.
            switch (agent.infection.infectionState)
            {
                case Infection.InfectionState.susceptible:
                    totalNrOfSusceptible++;
                    break;
                case Infection.InfectionState.infected:
                    totalNrOfInfected++;
                    break;
                case Infection.InfectionState.immune:
                    totalNrOfImmune++;
                    break;
            }

            if (agent.infection.isInQuarantine)
            {
                totalNrOfQuarantined++;
            }

            if (agent.infection.severeDiseaseCase)
            {
                totalNrSevereCases++;
            }

            if (agent.infection.occupiesIntensiveCareUnit)
            {
                totalNrHospitalized++;
            }

            if (agent.infection.isVaccinated)
            {
                totalNrVaccinated++;
            }
        }

        // Percentage of agents infected: 10 infected among 200 agents gives 0.5 × 10 = 5.
        currentPrevalence = (100f / totalNrOfAgents) * totalNrOfInfected;

        lockdownType = Singleton<Lockdowns>.Instance().activeLockdownType;

        lockdownTypeString = Singleton<Lockdowns>.Instance().activeLockdownTypeString;

        if (totalNrOfInfected > end_MaxNrOfSimultaneoslyInfected)
        {
            end_MaxNrOfSimultaneoslyInfected = totalNrOfInfected;
        }        

        CheckForEndOfPandemic();
    }
    #endregion

    private void CheckForEndOfPandemic()
    {
        if(pandemicHasEnded)
        {
            return;
        }

        // The pandemic ends the first time no agent is infected while agents exist; the flag check
        // above stops it ending again until ResetData clears it.
        if (totalNrOfInfected == 0 && totalNrOfAgents > 0)
        {
            pandemicHasEnded = true;
            SetEndFinalPandemicData();
        }
    }

    private void SetEndFinalPandemicData()
    {
        end_TotalDurationOfPandemic = ingameCalendar.TimePassedSinceStart();
        // Only the Days and Hours parts are shown; minutes are dropped.
        end_TotalDurationOfPandemicString = "" + end_TotalDurationOfPandemic.Days + " days " + end_TotalDurationOfPandemic.Hours + " hours";
        pandemicHasEnded = true;
        OnPandemicEnded?.Invoke();
    }

    private void ResetData()
    {
        averageNrOfContactsInTimeFrameValues = new List<float>();
        timesNoSubstantialChangeInRNaught = 0;

        // Stopping here ends any coroutines from the previous start before the caller launches new
        // ones.
        StopAllCoroutines();
        totalNrDeaths = 0;
        overallNrSevereCases = 0;
        overallNrQuarantined = 0;

        end_TotalDurationOfPandemic = new TimeSpan(0, 0, 0, 0, 0);
        end_TotalDurationOfPandemicString = "";
        // Starts at 1 rather than 0; each new infection event adds one.
        end_TotalNrOfInfections = 1;
        end_MaxNrOfSimultaneoslyInfected = 0;

        basicReproductionNumber = 0f;
        effectiveReproductionNumber = 0f;
        averageNrOfContactsInOneHour = 0f;
        currentPrevalence = 0f;

        nrLocationHome = 0;
        nrLocationStore = 0;
        nrLocationSupermarket = 0;
        nrLocationSchool = 0;
        nrLocationClub = 0;
        nrLocationRestaurant = 0;
        nrLocationOutside = 0;

        pandemicHasEnded = false;
    }

    /// <summary>
    /// Only the start and agent events are removed here; the update, hourly and infection handlers
    /// stay subscribed until OnDestroy.
    /// </summary>
    private void OnDisable()
    {
        SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
        AgentSpawner.OnAgentSpawned -= UpdateTotalNrOfAgents;
        AgentSpawner.OnAgentDestroyed -= UpdateTotalNrOfAgents;
    }

    private void OnDestroy()
    {
        SimulationUpdateLoop.SimulationUpdateCalled -= SimulationUpdateLoop_SimulationUpdateCalled;
        IngameCalendar.OnOneHourPassed -= IngameCalendar_OnOneHourPassed;
        Infection.OnNewInfection -= IncreaseTotalNrOfInfections;
        Infection.OnNewInfection -= Infection_OnNewInfection;
    }
}
