/*
 * Hospital building that adds intensive care bookkeeping and a vaccination loop to the base
 * building. Agents claim intensive care units until the count reaches the configured number. When
 * vaccines are on and doses limited, a coroutine every half second pairs free staff with agents
 * picked by the vaccine strategy. Each pairing reserves a dose and a nurse, waits for the agent to
 * be inside, vaccinates it, then spends the dose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class House_Hospital : House_Base
{
    public List<Agent> agentsInIntensiveCare = new List<Agent>();
    /// <summary>
    /// Doses reserved by agents still travelling; they are subtracted from available doses, so no
    /// more trips start than doses exist.
    /// </summary>
    int currentlyRequestedAgents;
    /// <summary>
    /// Nurses tied to a trip in progress; NursesAvailable subtracts them.
    /// </summary>
    int nursesOccupied;
    IEnumerator vaccinationCoroutine;

    void Start()
    {
        vaccinationCoroutine = Vaccination();
    }

    public override void SimulationController_OnSimulationStarted()
    {
        base.SimulationController_OnSimulationStarted();
        // Stops the vaccination loop and any trips in flight, so the counters can be zeroed with
        // no pending decrements.
        StopAllCoroutines();
        currentlyRequestedAgents = 0;
        nursesOccupied = 0;
        agentsInIntensiveCare.Clear();

        if(Singleton<VaccineParameters>.Instance().useVaccine && Singleton<VaccineParameters>.Instance().dosesAreLimited)
        {
            //StartVaccination
            RestartVaccinationCoroutine();
        }
    }

    public bool CheckIfIntensiveCareUnityAvailable()
    {
        // A unit is available while the list is below the configured count, e.g. 4 units with 3
        // occupied gives true.
        if(agentsInIntensiveCare.Count < Singleton<HospitalParameters>.Instance().nrOfIntensiveCareUnits)
        {
            return true;
        }
        return false;
    }

    public void OccupyIntensiveCareUnit(Agent agent)
    {
        if(agentsInIntensiveCare.Contains(agent))
            return;

        agent.infection.SetOccupiesIntensiveCareUnit();
        agentsInIntensiveCare.Add(agent);
    }

    public void ReleaseIntensiveCareUnit(Agent agent)
    {
        if(!agentsInIntensiveCare.Contains(agent))
            return;

        agent.infection.occupiesIntensiveCareUnit = false;
        agentsInIntensiveCare.Remove(agent);
    }

    IEnumerator Vaccination()
    {
        while(true)
        {
            int nursesAvailable = NursesAvailable();
            if(Singleton<VaccineParameters>.Instance().vaccineDosesAvailable - currentlyRequestedAgents > 0 && nursesAvailable > 0)
            {
                // Each free nurse may take one agent per half-second tick while unrequested doses
                // remain.
                for(int i = 0; i < nursesAvailable && Singleton<VaccineParameters>.Instance().vaccineDosesAvailable - currentlyRequestedAgents > 0; i++)
                {
                    // StartCoroutine runs the new routine up to its first yield at once, so
                    // currentlyRequestedAgents is already raised when the loop condition is
                    // checked again. A null agent uses no nurse, and the loop moves on.
                    Agent agentToVaccinate = RequestAgentForVaccination();
                    if(agentToVaccinate)
                    {
                        StartCoroutine(RequestAndVaccinateAgent(agentToVaccinate));
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator RequestAndVaccinateAgent(Agent agentToVaccinate)
    {
        currentlyRequestedAgents++;
        nursesOccupied++;
        // Waits while the agent exists and is still on its way, ending early once it is inside its
        // hospital.
        while(agentToVaccinate && agentToVaccinate.onTheWayToVaccination)
        {
            if(agentToVaccinate.active_HouseInside == agentToVaccinate.house_Hospital)
            {
                break;
            }
            yield return null;
        }

        // A destroyed agent or a cancelled trip frees its nurse and its reserved dose without using
        // a dose.
        if(!agentToVaccinate || !agentToVaccinate.onTheWayToVaccination)
        {
            currentlyRequestedAgents--;
            nursesOccupied--;
            yield break;
        }

        //vaccinate the agent
        agentToVaccinate.infection.SetAgentVaccinated();
        agentToVaccinate.onTheWayToVaccination = false;
        // Restarts the agent's routine so it drops the hospital trip and chooses a new activity.
        agentToVaccinate.agentStateController.RestartExecuteActivityCoroutine();

        //remove vaccine dose from amount of doses
        Singleton<VaccineParameters>.Instance().vaccineDosesAvailable--;
        currentlyRequestedAgents--;
        nursesOccupied--;
    }

    public Agent RequestAgentForVaccination()
    {
        Agent agentToVaccinate = Singleton<VaccineParameters>.Instance().RequestAgentBasedOnStrategy();
        if(agentToVaccinate)
        {
            agentToVaccinate.onTheWayToVaccination = true;
            return agentToVaccinate;
        }
        else
            return null;
    }

    public int NursesAvailable()
    {
        // Counts registered staff who are not infected, minus those busy with a trip, e.g. 3 staff
        // with 1 infected and 1 occupied gives 1.
        int nursesAvailable = 0;
        foreach(Agent nurseAgent in availableEmployees)
        {
            if(nurseAgent.infection.infectionState != Infection.InfectionState.infected)
            {
                nursesAvailable += 1;
            }
        }
        nursesAvailable = nursesAvailable - nursesOccupied;
        return nursesAvailable;
    }

    void RestartVaccinationCoroutine()
    {
        StopCoroutine(vaccinationCoroutine);
        vaccinationCoroutine = Vaccination();
        StartCoroutine(vaccinationCoroutine);
    }

    void StopVaccinationCoroutine()
    {
        StopCoroutine(vaccinationCoroutine);
    }
}
