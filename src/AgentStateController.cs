/*
 * Drives one agent's routine as a coroutine loop. Each pass picks an activity and flips the
 * matching Animator bool, so an AgentBaseState subclass walks the agent to that building. The loop
 * waits for arrival, then stays a random time until a closing, a daily cap, quarantine, intensive
 * care, vaccination or a work shift cuts the stay short. Per-activity time counters grow each
 * frame and reset each in-game day, and the caps from SetMaxTimesAtActivitys keep random choices
 * away from places visited long enough. A second coroutine polls for severe cases and claims an
 * intensive care unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AgentStateController : MonoBehaviour
{
    /// <summary>
    /// Activity chosen in the current loop pass; oldActivity holds the one before, and both are
    /// written only by SetNewState.
    /// </summary>
    public Activitys activeActivity;
    public Activitys oldActivity;
    /// <summary>
    /// Seconds still to stay at the current activity; zero while choosing or travelling.
    /// </summary>
    public float timeLeftAtActivity;
    IEnumerator executeActivityCoroutine;
    /// <summary>
    /// Replaced with a fresh enumerator on each restart, so the routine begins again from its first
    /// line.
    /// </summary>
    public IEnumerator tryMovingToIntensiveCareCoroutine;
    
    Animator animator;

    Agent agent;

    /// <summary>
    /// Daily caps in seconds of frame time, each compared against its matching timeSpentAt counter;
    /// 1000000000 acts as no cap.
    /// </summary>
    public float maxTimeAtHome;
    public float maxTimeAtHospital;
    public float maxTimeAtSupermarket;
    public float maxTimeAtStore;
    public float maxTimeAtSchool;
    public float maxTimeAtRestaurant;
    public float maxTimeAtClub;
    public float timeSpentAtSupermarket;
    public float timeSpentAtStore;
    public float timeSpentAtSchool;
    public float timeSpentAtHome;
    public float timeSpentAtHospital;
    public float timeSpentAtRestaurant;
    public float timeSpentAtClub;

    void Awake()
    {
        agent = GetComponent<Agent>();
        animator = GetComponent<Animator>();
        // The daily reset of the counters turns every cap into a per-day limit.
        IngameCalendar.OnOneDayPassed += IngameCalendar_OnOneDayPassed;
        // Both enumerators are only created here; nothing runs until the Restart methods start
        // them.
        tryMovingToIntensiveCareCoroutine = TryMovingToIntensiveCare();
        executeActivityCoroutine = ExecuteActivity();
    }

    void IngameCalendar_OnOneDayPassed()
    {
        timeSpentAtSupermarket = 0;
        timeSpentAtStore = 0;
        timeSpentAtSchool = 0;
        timeSpentAtHome = 0;
        timeSpentAtHospital = 0;
        timeSpentAtRestaurant = 0;
        timeSpentAtClub = 0;
    }

    /// <summary>
    /// Sets caps by profession, e.g. a teacher gets no school cap, and a nurse's hospital cap drops
    /// to 10, so hospital shifts end after 10 seconds there per day. It also zeroes all counters
    /// and the remaining stay.
    /// </summary>
    public void SetMaxTimesAtActivitys()
    {
        maxTimeAtHome = 1000000000;
        maxTimeAtHospital = 1000000000;
        maxTimeAtSupermarket = 2;
        maxTimeAtStore = 3;
        maxTimeAtSchool = 4;
        maxTimeAtRestaurant = 3;
        maxTimeAtClub = 3;

        if(agent.profession == Professions.Profession.Teacher)
        {
            maxTimeAtSchool = 1000000000;
        }
        else if(agent.profession == Professions.Profession.Cashier)
        {
            maxTimeAtSupermarket = 1000000000;
        }
        else if(agent.profession == Professions.Profession.Nurse)
        {
            maxTimeAtHospital = 10;
        }

        timeSpentAtSupermarket = 0;
        timeSpentAtStore = 0;
        timeSpentAtSchool = 0;
        timeSpentAtHome = 0;
        timeSpentAtHospital = 0;
        timeSpentAtRestaurant = 0;
        timeSpentAtClub = 0;
        timeLeftAtActivity = 0;
    }

    /// <summary>
    /// Stops the running ExecuteActivity and starts a new one from the top, dropping any wait or
    /// stay in progress; the hospital calls it after a vaccination.
    /// </summary>
    public void RestartExecuteActivityCoroutine()
    {
        StopCoroutine(executeActivityCoroutine);
        executeActivityCoroutine = ExecuteActivity();
        StartCoroutine(executeActivityCoroutine);
    }

    IEnumerator ExecuteActivity()
    {
        // Nothing is chosen until professions exist, since every work check reads
        // agent.profession.
        yield return new WaitUntil(() => AgentSpawner.professionsSet == true);
        while(true)
        {
            // A random allowed activity is the default, and the checks below override it in order,
            // so a later match wins: work, then quarantine at home, then hospital for intensive
            // care or vaccination.
            Activitys newActivity = GetRandomOpenActivity();

            if(CheckIfAgentHasToGoToWork() && !CheckIfIsAtWork())
            {
                agent.onTheWayToWork = true;
                newActivity = GetWorkActivity();
            }

            // Already inside the workplace during a shift, so the current activity is kept instead
            // of the random pick.
            if(CheckIfAgentHasToGoToWork() && CheckIfIsAtWork())
            {
                newActivity = activeActivity;
            }

            // The shift is over but the agent is still inside the workplace, so it leaves the
            // staff list and the building no longer counts it.
            if(!CheckIfAgentHasToGoToWork() && CheckIfIsAtWork())
            {
                agent.active_HouseState.DeregisterEmployee(agent);
            }

            // Quarantine sends the agent home and off shift, unless it holds an intensive care
            // unit.
            if(agent.infection.isInQuarantine && !agent.infection.occupiesIntensiveCareUnit)
            {
                agent.active_HouseState.DeregisterEmployee(agent);
                agent.onTheWayToWork = false;
                newActivity = Activitys.home;
          
            }

            if(agent.infection.occupiesIntensiveCareUnit || agent.onTheWayToVaccination)
            {
                // This is null on the very first pass, before any state has set a destination.
                if(agent.active_HouseState)
                {
                    agent.active_HouseState.DeregisterEmployee(agent);
                }
                agent.onTheWayToWork = false;
                newActivity = Activitys.hospital;
            }

            // Only sets the Animator bool; the state that then enters sets active_HouseState and
            // the navigation target.
            SetNewState(newActivity);

            // Waits for that first state entry, since the checks below read active_HouseState.
            yield return new WaitUntil(() => agent.active_HouseState != null);

            // Travel is awaited only when the activity changed and the agent is not already inside
            // the target building; otherwise it stays where it is.
            if(newActivity != oldActivity && agent.active_HouseInside != GetHouseForActivity(newActivity))
            {
                //wait until he left the current house
                while(agent.isInsideHouse)
                {
                    yield return null;
                }

                // The old state's exit clears isInsideHouse, and the new state's update sets it on
                // arrival.
                while(!agent.isInsideHouse)
                {
                    // While en route, the choice is redone if a shift is due and the agent is not
                    // headed to work, quarantine, vaccination or intensive care. It is also redone
                    // if the target closes, or if a vaccination call is active and the target is
                    // not the hospital.
                    if(CheckIfAgentHasToGoToWork() && !agent.onTheWayToWork && !agent.infection.isInQuarantine && !agent.onTheWayToVaccination && !agent.infection.occupiesIntensiveCareUnit)
                    {
                        RestartExecuteActivityCoroutine();
                    }
                    if(!agent.active_HouseState.CheckIfOpen())
                    {
                        RestartExecuteActivityCoroutine();
                    }
                    if(agent.onTheWayToVaccination && agent.active_HouseState != agent.house_Hospital)
                    {
                        RestartExecuteActivityCoroutine();
                    }
                    yield return null;
                }
            }
            // Arrived or never left, so the work trip flag is cleared before the stay.
            agent.onTheWayToWork = false;
            //register employee when arriving house
            if(CheckIfIsAtWork())
            {
                agent.active_HouseState.RegisterEmployee(agent);
            }

            // A new stay length between 1 and 5 seconds is drawn on each pass.
            timeLeftAtActivity = UnityEngine.Random.Range(1f, 5f);

            while(timeLeftAtActivity > 0f)
            {                
                // The stay ends early if the building closes or this activity's daily cap is
                // passed. It also ends if a quarantined agent is away from home, if an intensive
                // care patient or a vaccination trip is away from the hospital, or if a shift is
                // due and the agent is not at work.
                if(!agent.active_HouseState.CheckIfOpen()
                    || CheckIfSpentMaxTimeAtActivity(activeActivity)
                    || agent.active_HouseState != agent.house_Home && agent.infection.isInQuarantine && !agent.infection.occupiesIntensiveCareUnit
                    || agent.active_HouseState != agent.house_Hospital && agent.infection.occupiesIntensiveCareUnit
                    || (agent.active_HouseState != agent.house_Hospital && agent.onTheWayToVaccination)
                    || (!CheckIfIsAtWork() && CheckIfAgentHasToGoToWork()))
                {
                    break;
                }
                else
                {
                    // The counter and the remaining time both move by the frame's deltaTime, so
                    // caps and stays use the same seconds.
                    UpdateTimeSpentAtActivity(activeActivity);
                    timeLeftAtActivity -= Time.deltaTime;
                    yield return null;
                }   
            }
            // Cleared so an early break leaves no stale value before the next choice.
            timeLeftAtActivity = 0;
        }
    }

    /// <summary>
    /// True only for the three working professions while their workplace is open; a nurse must also
    /// be under the daily hospital cap.
    /// </summary>
    private bool CheckIfAgentHasToGoToWork()
    {
        switch(agent.profession)
        {
            case Professions.Profession.Cashier:
                if(agent.house_Supermarket.CheckIfOpen())
                    return true;
            break;
            case Professions.Profession.Teacher:
                if(agent.house_School.CheckIfOpen())
                    return true;
            break;
            case Professions.Profession.Nurse:
                if(agent.house_Hospital.CheckIfOpen() && timeSpentAtHospital < maxTimeAtHospital)
                    return true;
            break;
            case Professions.Profession.None:
                return false;
            default:
                return false;
        }
        return false;
    }

    /// <summary>
    /// Compares the building the agent is inside, not the one it is walking to, so this stays false
    /// for the whole trip.
    /// </summary>
    private bool CheckIfIsAtWork()
    {
        switch(agent.profession)
        {
            case Professions.Profession.Cashier:
                if(agent.active_HouseInside == agent.house_Supermarket)
                    return true;
            break;
            case Professions.Profession.Teacher:
                if(agent.active_HouseInside == agent.house_School)
                    return true;
            break;
            case Professions.Profession.Nurse:
                if(agent.active_HouseInside == agent.house_Hospital)
                    return true;
            break;
            case Professions.Profession.None:
                return false;
            default:
                return false;
        }
        return false;
    }

    /// <summary>
    /// Returns the workplace activity for each profession, and home for none or any other.
    /// </summary>
    private Activitys GetWorkActivity()
    {
        switch(agent.profession)
        {
            case Professions.Profession.Cashier:
                return Activitys.supermarket;
            case Professions.Profession.Teacher:
                return Activitys.school;
            case Professions.Profession.Nurse:
                return Activitys.hospital;
            case Professions.Profession.None:
            default:
                return Activitys.home;
        }
    }

    /// <summary>
    /// Adds this frame's time to the given activity's counter; the parameter hides the field of the
    /// same name.
    /// </summary>
    private void UpdateTimeSpentAtActivity(Activitys activeActivity)
    {
        switch(activeActivity)
        {
            case Activitys.home:
                timeSpentAtHome += Time.deltaTime;
            break;
            case Activitys.hospital:
                timeSpentAtHospital += Time.deltaTime;
            break;
            case Activitys.supermarket:
                timeSpentAtSupermarket += Time.deltaTime;
            break;
            case Activitys.school:
                timeSpentAtSchool += Time.deltaTime;
            break;
            case Activitys.store:
                timeSpentAtStore += Time.deltaTime;
            break;
            case Activitys.restaurant:
                timeSpentAtRestaurant += Time.deltaTime;
            break;
            case Activitys.club:
                timeSpentAtClub += Time.deltaTime;
            break;
        }
    }

    /// <summary>
    /// True only once time spent is strictly above the cap, e.g. a supermarket cap of 2 with 2.01
    /// spent gives true, while exactly 2 gives false. Values with no case give false.
    /// </summary>
    private bool CheckIfSpentMaxTimeAtActivity(Activitys activity)
    {
        switch(activity)
        {
            case Activitys.home:
                if(timeSpentAtHome > maxTimeAtHome)
                    return true;
                else
                    return false;
            case Activitys.hospital:
                if(timeSpentAtHospital > maxTimeAtHospital)
                    return true;
                else
                    return false;
            case Activitys.supermarket:
                if(timeSpentAtSupermarket > maxTimeAtSupermarket)
                    return true;
                else
                    return false;
            case Activitys.school:
                if(timeSpentAtSchool > maxTimeAtSchool)
                    return true;
                else
                    return false;
            case Activitys.store:
                if(timeSpentAtStore > maxTimeAtStore)
                    return true;
                else
                    return false;
            case Activitys.restaurant:
                if(timeSpentAtRestaurant > maxTimeAtRestaurant)
                    return true;
                else
                    return false;
            case Activitys.club:
                if(timeSpentAtClub > maxTimeAtClub)
                    return true;
                else
                    return false;
            default:
            break;
        }

        return false;
    }

    /// <summary>
    /// Starts intensive care polling over with a fresh enumerator; StopTryMovingToIntensiveCare
    /// halts it without a replacement.
    /// </summary>
    public void RestartTryMovingToIntensiveCare()
    {
        StopCoroutine(tryMovingToIntensiveCareCoroutine);
        tryMovingToIntensiveCareCoroutine = TryMovingToIntensiveCare();
        StartCoroutine(tryMovingToIntensiveCareCoroutine);
    }

    public void StopTryMovingToIntensiveCare()
    {
        StopCoroutine(tryMovingToIntensiveCareCoroutine);
    }

    /// <summary>
    /// Polls every frame after a short first wait. A severe case not yet in intensive care switches
    /// the Animator to the hospital state and takes a unit if one is free; otherwise it retries
    /// next frame. ExecuteActivity reacts once occupiesIntensiveCareUnit is true.
    /// </summary>
    public IEnumerator TryMovingToIntensiveCare()
    {
        yield return new WaitForSeconds(0.001f);
        while(true)
        {
            if(agent.infection.severeDiseaseCase && !agent.infection.occupiesIntensiveCareUnit)
            {
                if(agent.house_Hospital.CheckIfIntensiveCareUnityAvailable())
                {
                    //move to hospital
                    this.SetStateHospital();
                    agent.house_Hospital.OccupyIntensiveCareUnit(agent);
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Redraws by recursion until a candidate passes. Home, store, supermarket, school and
    /// restaurant must be open and under their daily cap; the club also faces a 33 percent
    /// rejection. Hospital is always redrawn, so this never returns it.
    /// </summary>
    private Activitys GetRandomOpenActivity()
    {
        Activitys randomActivity = GetRandomActivity();

        switch(randomActivity)
        {
            case Activitys.home:
                if(!agent.house_Home.CheckIfOpen() || timeSpentAtHome > maxTimeAtHome)
                    return GetRandomOpenActivity();
                break;
            case Activitys.store:    
                if(!agent.house_Store.CheckIfOpen() || timeSpentAtStore > maxTimeAtStore)
                    return GetRandomOpenActivity();
                break;
            case Activitys.supermarket:
                if(!agent.house_Supermarket.CheckIfOpen() || timeSpentAtSupermarket > maxTimeAtSupermarket)
                    return GetRandomOpenActivity();
                break;
            case Activitys.school:
                if(!agent.house_School.CheckIfOpen() || timeSpentAtSchool > maxTimeAtSchool)
                    return GetRandomOpenActivity();
                break;
            case Activitys.hospital:
                return GetRandomOpenActivity();
            case Activitys.club:
                if(!agent.house_Club.CheckIfOpen() || timeSpentAtClub > maxTimeAtClub || UnityEngine.Random.Range(0f, 100f) < 33f)
                    return GetRandomOpenActivity();
                break;
            case Activitys.restaurant:
                if(!agent.house_Restaurant.CheckIfOpen() || timeSpentAtRestaurant > maxTimeAtRestaurant)
                    return GetRandomOpenActivity();
                break;
        }
        
        return randomActivity;
    }

    /// <summary>
    /// Draws an index below the value count; lockdown stages cut the count by 2, 3 or 4, removing
    /// the highest-numbered values. Integer Random.Range excludes its upper bound, e.g. with 7
    /// values under Stage1 the range is 0 to 4.
    /// </summary>
    private Activitys GetRandomActivity()
    {
        int activitysValueCount = Enum.GetValues(typeof(Activitys)).Length;

        if(Singleton<Lockdowns>.Instance().useLockdowns)
        {
            switch (Singleton<Lockdowns>.Instance().activeLockdownType)
            {
                case Lockdowns.LockdownType.noLockdown:
                    activitysValueCount = Enum.GetValues(typeof(Activitys)).Length;
                    break;
                case Lockdowns.LockdownType.Stage1:
                    activitysValueCount = Enum.GetValues(typeof(Activitys)).Length - 2;
                    break;
                case Lockdowns.LockdownType.Stage2:
                    activitysValueCount = Enum.GetValues(typeof(Activitys)).Length - 3;
                    break;
                case Lockdowns.LockdownType.Stage3:
                    activitysValueCount = Enum.GetValues(typeof(Activitys)).Length - 4;
                    break;
                default:
                    activitysValueCount = Enum.GetValues(typeof(Activitys)).Length;
                    break;
            }
        }
        

        return (Activitys) UnityEngine.Random.Range(0, activitysValueCount);
    }

    /// <summary>
    /// Returns the building for each activity, falling back to home.
    /// </summary>
    private House_Base GetHouseForActivity(Activitys activity)
    {
        switch(activity)
        {
            case Activitys.home:
                return agent.house_Home;
            case Activitys.store:    
                return agent.house_Store;
            case Activitys.supermarket:
                return agent.house_Supermarket;
            case Activitys.school:
                return agent.house_School;
            case Activitys.hospital:
                return agent.house_Hospital;
            case Activitys.club:
                return agent.house_Club;
            case Activitys.restaurant:
                return agent.house_Restaurant;
            default:
                return agent.house_Home;
        }
    }

    /// <summary>
    /// Records the previous activity before overwriting it; a value with no case leaves the
    /// Animator untouched.
    /// </summary>
    private void SetNewState(Activitys newActivity)
    {
        switch(newActivity)
        {
            case Activitys.home:
                SetStateHome();
            break;
            case Activitys.store:    
                SetStateStore();
                break;
            case Activitys.supermarket:
                SetStateSupermarket();
                break;
            case Activitys.school:
                SetStateSchool();
                break;
            case Activitys.hospital:
                SetStateHospital();
                break;
            case Activitys.club:
                SetStateClub();
                break;
            case Activitys.restaurant:
                SetStateRestaurant();
                break;
        }
        oldActivity = activeActivity;
        activeActivity = newActivity;
    }

    public void SetStateSupermarket()
    {
        ResetAllAnimatorParameters();
        animator.SetBool("IsAtSupermarket", true);
    }

    public void SetStateHome()
    {
        ResetAllAnimatorParameters();
        animator.SetBool("IsAtHome", true);
    }

    public void SetStateStore()
    {
        ResetAllAnimatorParameters();
        animator.SetBool("IsAtStore", true);
    }

    public void SetStateHospital()
    {
        ResetAllAnimatorParameters();
        animator.SetBool("IsAtHospital", true);
    }

    public void SetStateSchool()
    {
        ResetAllAnimatorParameters();
        animator.SetBool("IsAtSchool", true);
    }

    public void SetStateRestaurant()
    {
        ResetAllAnimatorParameters();
        animator.SetBool("IsAtRestaurant", true);
    }

    public void SetStateClub()
    {
        ResetAllAnimatorParameters();
        animator.SetBool("IsAtClub", true);
    }

    public void SetStateFactory()
    {
        ResetAllAnimatorParameters();
        animator.SetBool("IsAtFactory", true);
    }

    public void SetStateDefault()
    {
        ResetAllAnimatorParameters();
    }

    /// <summary>
    /// Clears every Animator parameter as a bool, so after a SetState call only one IsAt flag is
    /// true; SetStateDefault leaves all of them false.
    /// </summary>
    private void ResetAllAnimatorParameters()
    {
        foreach(AnimatorControllerParameter parameter in animator.parameters)
        {
            animator.SetBool(parameter.name, false);
        }
    }
}
