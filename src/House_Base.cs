/*
 * Building component that decides whether it is open from lockdown rules and its house type's
 * hours and days, and caches that in isOpen on each simulation update. It also keeps a
 * duplicate-free list of agents working there. It subscribes to static simulation events in Awake
 * and unsubscribes in OnDestroy, and a simulation start empties the staff list.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class House_Base : MonoBehaviour
{
    public bool isOpen;
    public bool openIndicatorEnabled;
    public Transform waypoint_Entrance;
    public Transform waypoint_Center;
    public MeshRenderer meshRenderer;
    public HouseTypeScriptableObject houseType;
    public IngameCalendar ingameCalendar;
    /// <summary>
    /// Agents currently on shift inside this building; AgentStateController adds and removes them,
    /// and the hospital counts them to find free staff.
    /// </summary>
    public List<Agent> availableEmployees = new List<Agent>();

    public OpenIndicator openIndicator;

    void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        ingameCalendar = FindObjectOfType<IngameCalendar>();
        openIndicator = GetComponentInChildren<OpenIndicator>();
        SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
        SimulationUpdateLoop.SimulationUpdateCalled += SimulationUpdateLoop_SimulationUpdateCalled;
    }

    public virtual void SimulationController_OnSimulationStarted()
    {
        availableEmployees.Clear();
    }

    private void SimulationUpdateLoop_SimulationUpdateCalled()
    {
        if(CheckIfOpen())
        {
            isOpen = true;
        }
        else
        {
            isOpen = false;
        }
    }

    public void EnableOpenIndicator()
    {
        if(openIndicator)
        {
            openIndicator.EnableIndicators();
        }
    }

    public void DisableOpenIndicator()
    {
        if(openIndicator)
        {
            openIndicator.DisableIndicators();
        }
    }

    public void RegisterEmployee(Agent employeeAgent)
    {
        if(availableEmployees.Contains(employeeAgent))
            return;
        else
            availableEmployees.Add(employeeAgent);
    }

    public void DeregisterEmployee(Agent employeeAgent)
    {
        if(!availableEmployees.Contains(employeeAgent))
            return;
        else
            availableEmployees.Remove(employeeAgent);
    }

    public bool CheckIfOpen()
    {
        //check for lockdowns
        if(Singleton<Lockdowns>.Instance().useLockdowns)
        {
            // Any listed lockdown type that matches the active one closes the building before
            // hours are checked.
            foreach(Lockdowns.LockdownType lockdownType in houseType.houseType.closedForLockdownTypes)
            {
                if(lockdownType == Singleton<Lockdowns>.Instance().activeLockdownType)
                {
                    return false;
                }
            }
        }

        // The upper hour passed is one less than openUntilHour, e.g. hours from 8 to 18 pass 8 and
        // 17.
        if(ingameCalendar.IsInTimeFrime(houseType.houseType.openFromHour, houseType.houseType.openUntilHour - 1, houseType.houseType.openedDays))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public float GetCurrentInfProbabilityIncrease()
    {
        return houseType.houseType.infProbabilityIncrease;
    }

    public bool CheckIfClosedInXHours(int hoursUntilClosed)
    {
        //if in hoursUntilClosed hours it will be closed and is currently open
        if(houseType.houseType.openUntilHour - ingameCalendar.currentHour <= hoursUntilClosed && CheckIfOpen())
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private void OnDestroy()
    {
        SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
        SimulationUpdateLoop.SimulationUpdateCalled -= SimulationUpdateLoop_SimulationUpdateCalled;
    }
}
