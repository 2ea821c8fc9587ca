/*
 * Tracks one agent's disease state and spreads infection through a trigger sphere whose radius
 * comes from VirusParameters. Trigger enter and exit keep the set of agents in the sphere and
 * remember an infectious, non-quarantined one as the source; while the set is non-empty, a
 * coroutine samples contacts at a fixed interval and may roll for infection.
 * SetAgentInfectionState changes state, material and events, starts the quarantine delay and
 * restarts the infection timer, which ends in immunity or death. OnDisable stops all coroutines
 * and clears per-run fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Infection : MonoBehaviour
{
    #region global variables

    /// <summary>
    /// Static, so a single subscriber hears about new infections from every agent; it receives the
    /// house where the infection happened.
    /// </summary>
    public static event System.Action<House_Base> OnNewInfection;

    private Agent agent;
    [HideInInspector]
    public ReproductionNumber reproductionNumber;

    private SphereCollider sphereCollider;

    public InfectionState infectionState;

    /// <summary>
    /// Counts down from infectionDurationHours divided by Time.timeScale while infected, and is set
    /// to zero when the timer ends or the component is disabled.
    /// </summary>
    public float remainingInfectedTimeUnscaled;
    public float baseInfectionProbability;
    public float currentInfectionProbability;

    public bool isInQuarantine;
    public bool occupiesIntensiveCareUnit;
    public bool severeDiseaseCase;
    public bool isVaccinated;

    public House_Base infectionLocation;

    [Header("Materials")]
    public Material susceptibleMaterial;
    public Material infectedMaterial;
    public Material immuneMaterial;
    public Material quarantineMaterial;
    public Material severeCaseMaterial;
    public Material hospitalizedMaterial;
    public Material vaccinatedMaterial;
    public Material deathMaterial;

    public enum InfectionState 
    {
        susceptible,
        infected,
        immune
    }

    /// <summary>
    /// Enumerators are kept so the same coroutine instance can be stopped later; a finished or
    /// stopped iterator cannot start over, so each restart needs a new one.
    /// </summary>
    System.Collections.IEnumerator timerUntilImmuneCoroutine;
    System.Collections.IEnumerator sendToQuarantineCoroutine;
    System.Collections.IEnumerator updateContactsCoroutine;
    #endregion
    #region main methods
    private void Awake() {
        agent = GetComponentInParent<Agent>();
        reproductionNumber = GetComponent<ReproductionNumber>();
        sphereCollider = GetComponent<SphereCollider>();
        // Applies the inspector-set state in Awake so the material matches it before the
        // simulation runs. The enumerators it may start or stop must exist before OnEnable.
        timerUntilImmuneCoroutine = StartTimerUntilImmune();
        sendToQuarantineCoroutine = SendToQuarantine();
        SetAgentInfectionState(infectionState);
    }

    private void RestartTimerUntilImmuneCoroutine() {
        // Stopping the old instance first keeps at most one infection timer running.
        StopCoroutine(timerUntilImmuneCoroutine);
        timerUntilImmuneCoroutine = StartTimerUntilImmune();
        StartCoroutine(timerUntilImmuneCoroutine);
    }

    private void OnEnable()
    {
        // Parameters are reread on every enable so values changed between runs take effect.
        sphereCollider.radius = Singleton<VirusParameters>.Instance().infectionRadius;
        baseInfectionProbability = Singleton<VirusParameters>.Instance().infectionProbability;
        currentInfectionProbability = baseInfectionProbability;

        // Fresh enumerators are needed here because OnDisable stops all coroutines, and restarting
        // a stopped one would resume it midway.
        timerUntilImmuneCoroutine = StartTimerUntilImmune();
        sendToQuarantineCoroutine = SendToQuarantine();
        updateContactsCoroutine = UpdateContacts();
    }

    

    private void OnTriggerEnter(Collider other)
    {       
        if (other.gameObject.tag == "Agent")
        {
            Agent otherAgent = other.GetComponentInParent<Agent>();

            if (!IsContactPossible(agent, otherAgent)) { return; }

            // Only an infectious, non-quarantined neighbour becomes the source, and only if this
            // agent is not immune and not in its hospital; a later qualifying agent replaces the
            // earlier one.
            if (!otherAgent.infection.isInQuarantine && otherAgent.infection.infectionState == InfectionState.infected && this.infectionState != InfectionState.immune && agent.active_HouseState != agent.house_Hospital) {
                lastOtherAgent = otherAgent;
                infectionCurrentlyPossible = true;
            }

            // Contact sampling runs while any agent is within the sphere: the first one to enter
            // starts it, and the exit handler stops it when the last one has left.
            if (agentsInSphere.Add(otherAgent) && agentsInSphere.Count == 1) {
                StartCoroutine(updateContactsCoroutine);
            }
            return;
        }
    }
    System.Collections.IEnumerator UpdateContacts() {
        while (true) {
            // Inside a house a contact is counted with the house's current percent chance, outside
            // with a fixed 1 percent chance; with a house value of 20 and base probability 0.5, a
            // tick has a 20 percent chance of a contact and 0.1 percent of infection.
            if (agent.isInsideHouse) {
                float houseInfectionProbability = agent.active_HouseInside.GetCurrentInfProbabilityIncrease();

                if (UnityEngine.Random.Range(0f, 100f) < houseInfectionProbability) {
                    reproductionNumber.nrOfContactsInTimeFrameAll++;

                    if (infectionCurrentlyPossible) {
                        TryToInfect();
                    }
                }

            } else {
                if (UnityEngine.Random.Range(0f, 100f) < 1f) {
                    reproductionNumber.nrOfContactsInTimeFrameAll++;

                    if (infectionCurrentlyPossible) {
                        TryToInfect();
                    }
                }
            }

            // WaitForSeconds uses scaled time, so the interval shrinks in real time as
            // Time.timeScale grows.
            yield return new WaitForSeconds(Singleton<VirusParameters>.Instance().timeDeltaInfecting);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Agent") {
            Agent otherAgent = other.GetComponentInParent<Agent>();
            // Agents deactivated inside the sphere send no exit, so they are dropped here as well.
            agentsInSphere.RemoveWhere(a => a == otherAgent || !a.gameObject.activeInHierarchy);
            // The flag is cleared once the agent that set it has left.
            if (!agentsInSphere.Contains(lastOtherAgent)) {
                infectionCurrentlyPossible = false;
            }
            if (agentsInSphere.Count == 0) {
                StopCoroutine(updateContactsCoroutine);
            }
            return;
        }
    }
    private void TryToInfect() {
        if (infectionState == InfectionState.infected) { return; }

        // The draw is a percent: baseInfectionProbability 0.5 gives a 0.5 percent chance per
        // sampled contact.
        float randomProbability = UnityEngine.Random.Range(0f, 100f);
        if (randomProbability < baseInfectionProbability)
        {
            SetAgentInfected();
        }
    }

    private void SetAgentInfected() {
        SetAgentInfectionState(Infection.InfectionState.infected);
        infectionLocation = agent.active_HouseInside;

        OnNewInfection?.Invoke(infectionLocation);

        // lastOtherAgent is set together with infectionCurrentlyPossible, which TryToInfect
        // requires; an infector of generation 2 makes this agent generation 3.
        lastOtherAgent.infection.reproductionNumber.nrOfInfectionsCausedByThisAgent++;
        reproductionNumber.generation = lastOtherAgent.infection.reproductionNumber.generation + 1;
    }
    #endregion

    #region setter
    public void SetAgentInfectionState(InfectionState newInfectionState)
    {
        switch (newInfectionState) {
            case InfectionState.susceptible:
                infectionState = InfectionState.susceptible;
                agent.meshRenderer.material = susceptibleMaterial;
                OnInfectionStateChanged?.Invoke(InfectionState.susceptible);
                break;

            case InfectionState.infected:
                infectionState = InfectionState.infected;
                OnInfectionStateChanged?.Invoke(InfectionState.infected);

                //Check if SevereCaseRisk is active and if so if the agent actually gets a severe case
                if (Singleton<VirusParameters>.Instance().useSevereCases && UnityEngine.Random.Range(0, 100) < agent.ageGroup.severeCaseRiskProbability) {
                    DataMonitoring.overallNrSevereCases++;
                    agent.meshRenderer.material = severeCaseMaterial;
                    severeDiseaseCase = true;
                    agent.agentStateController.RestartTryMovingToIntensiveCare();
                } else {
                    agent.meshRenderer.material = infectedMaterial;
                }

                // The quarantine delay starts at the moment of infection, and only if
                // TrySendingToQuarantine returns true.
                if (Singleton<QuarantineParameters>.Instance().TrySendingToQuarantine()) {
                    StartCoroutine(sendToQuarantineCoroutine);
                }

                //reset timer for infection time
                RestartTimerUntilImmuneCoroutine();
                break;

            case InfectionState.immune:
                // Stopping the timer matters when immunity comes from vaccination rather than from
                // the timer's own end.
                StopCoroutine(timerUntilImmuneCoroutine);
                infectionState = InfectionState.immune;
                agent.meshRenderer.material = immuneMaterial;

                OnInfectionStateChanged?.Invoke(InfectionState.immune);

                if (occupiesIntensiveCareUnit) {
                    agent.house_Hospital.ReleaseIntensiveCareUnit(agent);
                    agent.agentStateController.RestartExecuteActivityCoroutine();
                }

                break;
        }
    }
    IEnumerator SendToQuarantine() {
        // After the delay, agents holding an intensive care unit stay there, others are sent home;
        // severe cases keep their severe material.
        yield return new WaitForSeconds(Singleton<QuarantineParameters>.Instance().timeUntilQuarantined);
        isInQuarantine = true;
        DataMonitoring.overallNrQuarantined++;
        if (!occupiesIntensiveCareUnit) {
            GetComponentInParent<AgentStateController>().SetStateHome();
        }
        if (!severeDiseaseCase) {
            agent.meshRenderer.material = quarantineMaterial;
        }
        yield return null;
    }

    IEnumerator StartTimerUntilImmune() {

        //wait for the infection time
        for (float timeLeftInfected = Singleton<VirusParameters>.Instance().infectionDurationHours / Time.timeScale; timeLeftInfected > 0; timeLeftInfected -= Time.deltaTime) {
            remainingInfectedTimeUnscaled = timeLeftInfected;
            yield return null;
        }
        // A severe case outside the hospital, with dying allowed, shows the death material for one
        // second of scaled time before the agent is destroyed and counted.
        if (severeDiseaseCase && Singleton<AgentParameters>.Instance().agentsCanDie && agent.active_HouseInside != agent.house_Hospital) {
            agent.meshRenderer.material = deathMaterial;
            yield return new WaitForSeconds(1.0f);
            AgentSpawner.DestroyAgent(agent, true);
            DataMonitoring.totalNrDeaths++;
            yield return null;
        }

        remainingInfectedTimeUnscaled = 0;

        isInQuarantine = false;
        severeDiseaseCase = false;

        agent.agentStateController.StopTryMovingToIntensiveCare();
        SetAgentInfectionState(InfectionState.immune);
    }

    public void SetAgentVaccinated() {
        // The immune case sets the immune material, so the vaccinated material must be applied
        // after this call.
        SetAgentInfectionState(InfectionState.immune);
        isVaccinated = true;
        agent.meshRenderer.material = vaccinatedMaterial;
    }
    #endregion

    public void SetOccupiesIntensiveCareUnit() {
        occupiesIntensiveCareUnit = true;
    }

    public event System.Action<InfectionState> OnInfectionStateChanged;

    private bool IsContactPossible(Agent thisAgent, Agent otherAgent) {
        // Either agent in its own hospital means no contact; otherwise both must be in the same
        // house or both outside.
        if (agent.active_HouseInside == agent.house_Hospital || otherAgent.active_HouseInside == otherAgent.house_Hospital) { return false; }
        if (otherAgent.isInsideHouse && agent.isInsideHouse) {
            if (otherAgent.active_HouseState == agent.active_HouseState) {
                return true;
            } else {
                return false;
            }
        } else if (!otherAgent.isInsideHouse && !agent.isInsideHouse) {
            return true;
        }
        return false;
    }

    #region Resetting after return to Menu
    Agent lastOtherAgent;
    Agent lastOtherAgentAll;

    bool infectionCurrentlyPossible;
    /// <summary>
    /// A set, so an agent entering twice counts once; the first addition starts contact sampling.
    /// </summary>
    HashSet<Agent> agentsInSphere = new HashSet<Agent>();

    public void OnDisable() {
        // Contact sampling stops here too; infectionState itself is left as it was.
        StopAllCoroutines();
        remainingInfectedTimeUnscaled = 0;
        currentInfectionProbability = 0;
        isInQuarantine = false;
        severeDiseaseCase = false;
        occupiesIntensiveCareUnit = false;
        lastOtherAgent = null;
        isVaccinated = false;
        infectionLocation = null;
        infectionCurrentlyPossible = false;
        agentsInSphere.Clear();
    }
    #endregion
}
