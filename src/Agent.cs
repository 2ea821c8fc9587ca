/*
 * Holds one simulated person's settings, its building references and its cached components, which
 * Awake looks up once on the object and its children. Each time a pooled agent is enabled, it
 * records the spawn hour. If agents can die, it also draws a lifespan and listens to the hourly
 * calendar event until it is disabled. ResetParameters clears the agent back to a blank state
 * before the spawner fills it in again. AllHousesInitialized reports whether every building
 * reference is set.
 */
using UnityEngine;
using UnityEngine.AI;
using System;

public class Agent : MonoBehaviour
{
    public bool useProfessionIndicator;

    [Header("Agent Properties")]
    public AgeGroups.AgeGroup ageGroup;
    public Professions.Profession profession;
    public bool isAntiVaxxer;
    public int lifeSpanHours;
    public int hourSpawned;

    [Header("House References")]
    public bool isInsideHouse;
    public bool onTheWayToWork;
    public bool onTheWayToVaccination;
    public House_Base active_HouseState;
    public House_Base active_HouseInside;
    [Space(10)] public House_Home house_Home = null;
    public House_Hospital house_Hospital = null;
    public House_Store house_Store = null;
    public House_School house_School = null;
    public House_Supermarket house_Supermarket = null;
    public House_Club house_Club = null;
    public House_Restaurant house_Restaurant = null;

    [HideInInspector] public NavMeshAgent navMeshAgent;
    [HideInInspector] public Infection infection;
    [HideInInspector] public AgentStateController agentStateController;
    [HideInInspector] public Boid boid;
    [HideInInspector] public MeshRenderer meshRenderer;
    [HideInInspector] public ArrowIndicator arrowIndicator;
    [HideInInspector] public ProfessionIndicator professionIndicator;


    private void Awake()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        agentStateController = GetComponent<AgentStateController>();
        boid = GetComponent<Boid>();
        meshRenderer = GetComponent<MeshRenderer>();
        infection = GetComponentInChildren<Infection>();
        arrowIndicator = GetComponentInChildren<ArrowIndicator>();
        professionIndicator = GetComponentInChildren<ProfessionIndicator>();
    }
    
    private void OnEnable()
    {
        // Recorded on every enable, so a pooled agent that is reused counts its lifespan from its
        // new spawn hour, not its first one.
        hourSpawned = IngameCalendar.hoursPassedSinceStart;

        if(Singleton<AgentParameters>.Instance().agentsCanDie)
        {
            int totalNumberOfHours = Singleton<AgentParameters>.Instance().lifespanDays * 24 + Singleton<AgentParameters>.Instance().lifespanHours;
            // Integer Random.Range excludes the upper bound: with 2 days and 5 hours the total is
            // 53, so the lifespan is 1 to 52 hours.
            lifeSpanHours = UnityEngine.Random.Range(1, totalNumberOfHours);
            // Subscribed only when agents can die; OnDisable removes the handler, so each reuse
            // from the pool subscribes just once.
            IngameCalendar.OnOneHourPassed += CheckIfLifespawnOver;
        }
    }

    public void SetProfession(Professions.Profession profession)
    {
        this.profession = profession;

        if (useProfessionIndicator)
        {
            professionIndicator.EnableIndicator(this.profession);
        }
        else
        {
            professionIndicator.DisableIndicator();
        }
    }

    private void CheckIfLifespawnOver()
    {
        // Example: an agent spawned at hour 10 with a 30-hour lifespan is removed at the first
        // hourly tick at or after hour 40, and a susceptible replacement is requested.
        if (hourSpawned + lifeSpanHours <= IngameCalendar.hoursPassedSinceStart)
        {
            AgentSpawner.DestroyAgent(this, true);
        }
    }

    public bool AllHousesInitialized()
    {
        // Returns false as soon as any of the seven references is null, which happens when the
        // city has no building of that type.
        if( house_Home == null ||
            house_Hospital == null ||
            house_Store == null ||
            house_School == null ||
            house_Supermarket == null ||
            house_Club == null ||
            house_Restaurant == null)
        {
            return false;
        }

        return true;
    }

    private void OnDisable()
    {
        IngameCalendar.OnOneHourPassed -= CheckIfLifespawnOver;
    }

    public void ResetParameters()
    {
        agentStateController.SetStateDefault();

        // Re-enables the NavMeshAgent only for an agent last left inside a house; this has to
        // happen before isInsideHouse is cleared further down.
        if (isInsideHouse)
        {
            navMeshAgent.enabled = true;
        }

        isAntiVaxxer = false;

        house_Home = null;
        house_Hospital = null;
        house_Store = null;
        house_School = null;
        house_Supermarket = null;
        house_Club = null;
        house_Restaurant = null;
        profession = Professions.Profession.None;
        professionIndicator.DisableIndicator();

        active_HouseState = null;
        active_HouseInside = null;
        isInsideHouse = false;
        onTheWayToWork = false;
        onTheWayToVaccination = false;
    }
}
